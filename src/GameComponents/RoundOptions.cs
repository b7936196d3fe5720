/*
 * Holds the settings for one round, with defaults in the field initializers. The constructor reads
 * the shared static IsSpaceOrStorm and applies the matching preset for 0, 1 or 2, which changes
 * only gravity and wind; any other value keeps the defaults. The constructor never picks
 * SetTornado, so it must be called directly.
 */
using Microsoft.Xna.Framework;
using System;
using PhysicsHandler;

namespace GameComponents
{
    public class RoundOptions
    {
        /// <summary>
        /// Static, so it picks the preset for every RoundOptions built afterwards; instances that
        /// already exist are not changed.
        /// </summary>
        public static int IsSpaceOrStorm = 0;
        public float Gravity = 1.0f;
		public float ClimberWeight = 1.0f;
		public float JointTension = 1.0f; 
        public int TurnTime = 60000;
        public bool IsVerticalGoal = true;
        public bool HasGoat = true;
        public int ClimberScaleIndex = 0;
        public float MaxWind = 0;
        public float WindDirection = 0;
        public bool InAirFreeze = false;
        public int TurnTimeRules = 0;
        public bool CollectsScore = false;
        public int BasicLevelModifier = 0;
        public int SpawnRules = 0;
        public RoundOptions()
        {
            if(IsSpaceOrStorm==0)
                SetNorm();
            else if (IsSpaceOrStorm == 1)
                SetSpace();
            else if (IsSpaceOrStorm == 2)
                SetStorm();
        }

        public void SetNorm()
        {
            Gravity = 1.0f;
            WindDirection = 0.0f;
            MaxWind = 0;
        }
        
        public void SetSpace()
        {
            Gravity = 0.5f;
            WindDirection = 0.0f;
            MaxWind = 0;
        }

        public void SetStorm()
        {
            Gravity = 1.0f;
            MaxWind = 400f;
            WindDirection = RandomGenConst.GetRand(-(float)Math.PI / 2, (float)Math.PI / 2);
        }

        public void SetTornado()
        {
            Gravity = 1.0f;
            MaxWind = 400;
            WindDirection = RandomGenConst.GetRand(-(float)Math.PI, (float)Math.PI);
            // A direction past a quarter turn either way halves the wind, e.g. 2.0 radians exceeds
            // about 1.571, so MaxWind drops from 400 to 200.
            if (Math.Abs(WindDirection) > (float)Math.PI / 2)
                MaxWind/=2;
        }
    }
}
