using MathTools;
using Microsoft.Xna.Framework;
using TormeBex;
using Renderer;
using Screens;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameComponents
{
    /// <summary>
    /// A class to encompass the logic for determining when an achievement has been completed, and
    /// where it should then be placed in the Steam profile.
    /// </summary>
    public class AchievementTracker
    {
        // The sprites to draw, all drawn on top of the stage.
        List<SpriteInstance> m_imgs;

        // Values used to track a climber's standing state
        bool m_bRecordedPosition;
        /// <summary>
        /// Position while welded, used to measure sideways travel between frames.
        /// </summary>
        Vector2 m_lastStandingPoint;

        // Values used to track a climber's rotations
        float m_angle;

        /// <summary>
        /// Returns the instance to its default position.
        /// </summary>
        public void ResetFrame()
        {
            // A new list is made here, so ResetFrame must run before DrawTest or
            // CheckTurnEndAchievements, or m_imgs is null.
            m_imgs = new List<SpriteInstance>();
            m_bRecordedPosition = false;
            m_angle = 0;
        }

        /// <summary>
        /// Checks the passed climber and its physics shape for relevant achievements. Should be done every 
        /// game logic update.
        /// </summary>
        /// <param name="controller">The PlayerController for the climber in question.</param>
        /// <param name="shape">The underlying PhysicsShape for the climber's ragdoll.</param>
        public void CheckPerFrameAchievements(PlayerController controller, PhysicsShape shape)
        {
            if (NoHands(controller, shape))
                Steam.Manager.SetCheevo("NoHands");

            if (Somersaults(controller, shape))
                Steam.Manager.SetCheevo("Somersaults");
        }

        public void DrawTest(TimeTracker gameTime)
        {
            for (int i = 0; i < m_imgs.Count; i++)
            {
                m_imgs[i].Draw(gameTime);
            }
        }

        /// <summary>
        /// Checks the completed statue that terminated the round in the passed mode of play for relevant
        /// achievements.
        /// </summary>
        /// <param name="statues">The climbers that made up the completed statue, in order from bottom to top.</param>
        /// <param name="mode">The mode of play that terminated the round.</param>
        public void CheckTurnEndAchievements(List<PhysicsShape> statues, GAME_MODES mode, float height)
        {
            m_imgs.Clear();
            // These tower checks run only in BASIC_MIN; AllAlone below is checked separately for
            // mode value 0.
            if (mode == GAME_MODES.BASIC_MIN)
            {
                if (HoldingHands(statues))
                    Steam.Manager.SetCheevo("HoldingHands");

                if (CheckDogPile(height, statues.Count))
                    Steam.Manager.SetCheevo("DogPile");

                if (StraightTower(height, statues))
                    Steam.Manager.SetCheevo("StraightTower");

                if (Forking(height, statues))
                    Steam.Manager.SetCheevo("Forking");

                if (TeaBagged(statues))
                    Steam.Manager.SetCheevo("Teabag");
            }

            if (mode == 0 && BeingAlone(statues))
                Steam.Manager.SetCheevo("AllAlone");
        }

        /// <summary>
        /// Checks for 8 linear hand links.
        /// </summary>
        /// <param name="statues">The climbers that completed the current round.</param>
        /// <returns>True if there are 8 linear hand links; false otherwise.</returns>
        public bool HoldingHands(List<PhysicsShape> statues)
        {
            // Some constants to tune this achievement.
            const int requiredHandLinks = 8;
            // Squared distance, 90 units, so it can be compared with LengthSquared without a
            // square root.
            const float maxHandDistance = 90 * 90;

            // Bail out if there aren't enough climbers to even check the achievement.
            if (statues.Count - 1 < requiredHandLinks)
                return false;

            // The number of hand links that we've tracked so far.
            int nCurrentLinks = 1;

            // Which hand the last link was on. Initialized here to prevent complier warnings.
            Vector2 vLastHand = new Vector2();

            // Begin by determining any links between the first two climbers. We need to do this because
            // we carry along the most recent hand position otherwise.
            for (int i = 2; i < statues.Count; i++)
            {
                // Count 1 means no chain is carried, so all four hand pairings of the two climbers
                // are tested. The top climber's opposite hand then becomes the carried hand.
                if (nCurrentLinks == 1)
                {
                    // The raw positions of relevant hands.
                    Vector2 vLeftBottom = LeftHand(statues[i - 1]);
                    Vector2 vLeftTop = LeftHand(statues[i]);
                    Vector2 vRightBottom = RightHand(statues[i - 1]);
                    Vector2 vRightTop = RightHand(statues[i]);

                    // The distance between the respective hands.
                    float fLeftBottomLeftTop = (vLeftBottom - vLeftTop).LengthSquared();
                    float fLeftBottomRightTop = (vLeftBottom - vRightTop).LengthSquared();
                    float fRightBottomLeftTop = (vRightBottom - vLeftTop).LengthSquared();
                    float fRightBottomRightTop = (vRightBottom - vRightTop).LengthSquared();

                    // Find whichever distance is the smallest between hands.
                    if (fLeftBottomLeftTop < fLeftBottomRightTop && fLeftBottomLeftTop < fRightBottomLeftTop &&
                        fLeftBottomLeftTop < fRightBottomRightTop)
                    {
                        // Check whether it's valid and save data for the next hand link check.
                        if (fLeftBottomLeftTop < maxHandDistance)
                        {
                            vLastHand = vRightTop;
                            nCurrentLinks++;
                        }
                    }
                    else if (fLeftBottomRightTop < fLeftBottomLeftTop && fLeftBottomRightTop < fRightBottomLeftTop &&
                        fLeftBottomRightTop < fRightBottomRightTop)
                    {
                        // Check whether it's valid and save data for the next hand link check.
                        if (fLeftBottomRightTop < maxHandDistance)
                        {
                            vLastHand = vLeftTop;
                            nCurrentLinks++;
                        }
                    }
                    else if (fRightBottomLeftTop < fLeftBottomLeftTop && fRightBottomLeftTop < fLeftBottomRightTop &&
                        fRightBottomLeftTop < fRightBottomRightTop)
                    {
                        // Check whether it's valid and save data for the next hand link check.
                        if (fRightBottomLeftTop < maxHandDistance)
                        {
                            vLastHand = vRightTop;
                            nCurrentLinks++;
                        }
                    }

                    // Covers a special case where both hands are close together and symmetric for both hands. Doesn't
                    // make any difference which hand we save.
                    else if (fRightBottomRightTop < fLeftBottomLeftTop && fRightBottomRightTop < fLeftBottomRightTop &&
                        fRightBottomRightTop < fRightBottomLeftTop)
                    {
                        if (fRightBottomRightTop < maxHandDistance)
                        {
                            vLastHand = vLeftTop;
                            nCurrentLinks++;
                        }
                    }
                }
                else
                {
                    Vector2 vLeftTop = LeftHand(statues[i]);
                    Vector2 vRightTop = RightHand(statues[i]);
                    float fLeft = (vLastHand - vLeftTop).LengthSquared();
                    float fRight = (vLastHand - vRightTop).LengthSquared();

                    // Links through the closer hand of the upper climber and carries its other
                    // hand upward, forming a zig-zag chain.
                    if (fLeft < fRight && fLeft < maxHandDistance)
                    {
                        vLastHand = vRightTop;
                        nCurrentLinks++;
                    }
                    else if (fRight < maxHandDistance)
                    {
                        vLastHand = vLeftTop;
                        nCurrentLinks++;
                    }
                    // The chain is broken, so start counting links again.
                    else
                        nCurrentLinks = 1;
                }


                // Break out if we've satisfied the minimum link requirements.
                if (nCurrentLinks >= requiredHandLinks)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Each hand takes its own sprite's rotation; the left hand's offset and position both
        /// come from sprite 7.
        /// </summary>
        public Vector2 LeftHand(PhysicsShape statue)
        {
            return statue.sprites[7].Position + VectorTools.Rotate(new Vector2(-40, 0), statue.sprites[7].Rotation);
        }

        public Vector2 RightHand(PhysicsShape statue)
        {
            return statue.sprites[8].Position + VectorTools.Rotate(new Vector2(40, 0), statue.sprites[8].Rotation);
        }

        public bool BeingAlone(List<PhysicsShape> statues)
        {
            float fDist = 40f;

            if (statues.Count >= 3)
            {
                for (int i = 0; i < statues.Count - 1; i++)
                {
                    // Compares every other climber to the last one, in feet; all must be at least
                    // 40 ft away. Fewer than three climbers never qualifies.
                    int nDist = CommonComponents.GetFeetFromRange((statues.Last().m_phyObjs[0].Position - statues[i].m_phyObjs[0].Position).Length());
                    if (nDist < fDist)
                        return false;
                }
                return true;
            }
            return false;
        }

        public bool CheckDogPile(float height, int numClimbers)
        {
            int nFeet = CommonComponents.GetFeetDistance(height, true);

            // Eleven or more climbers in a tower no higher than 11 ft.
            if ((numClimbers >= 11 && nFeet <= 11))
                return true;

            return false;
        }

        public bool StraightTower(float height, List<PhysicsShape> statues)
        {
            int nFeet = CommonComponents.GetFeetDistance(height, true);
            int achieveHeight = 70; // in feet
            float maxDeviation = 7; // in feet
            if (statues.Count <= 1)
                return false;
            // Index 0 is skipped in this range check, as in the other tower checks that start at
            // index 1 or 2.
            float minX = statues[1].GetBoundMins().X;
            float maxX = statues[1].GetBoundMaxs().X;

            if (nFeet >= achieveHeight)
            {
                for (int i = 1; i < statues.Count; i++)
                {
                    minX = Math.Min(statues[i].GetBoundMins().X, minX);
                    maxX = Math.Max(statues[i].GetBoundMaxs().X, maxX);

                    // Fails as soon as the overall horizontal spread passes 7 ft, e.g. a spread of
                    // 8 ft anywhere up a 70 ft tower.
                    if (CommonComponents.GetFeetFromRange(maxX - minX) > maxDeviation)
                        return false;
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool CheckBridgeFar(float height)
        {
             return height > 600;
        }

        public bool Forking(float height, List<PhysicsShape> statues)
        {
            int nFeet = CommonComponents.GetFeetDistance(height, true);
            float minScale = 50;
            float requiredDeviation = 40;
           
            if (statues.Count > 4 
                && nFeet > minScale)
            {
                // just check the two climbers nearest to the ground
                float minX = statues[1].GetBoundMins().X;
                float maxX = statues[1].GetBoundMaxs().X;
                minX = Math.Min(minX, statues[2].GetBoundMins().X);
                maxX = Math.Max(maxX, statues[2].GetBoundMaxs().X);
                return CommonComponents.GetFeetFromRange(maxX - minX) > requiredDeviation;
            }
            return false;
        }

        public bool TeaBagged(List<PhysicsShape> statues)
        {
            // Constants for tweaking this achievement.
            const int requiredCount = 6;
            const float maxDistance = 80;

            // Needs at least 7 climbers. A qualifying run anywhere up the tower counts, even if
            // a later gap resets the count.
            if (statues.Count - 1 >= requiredCount)
            {
                // The final value determined to meet the criteria for the achievement.
                int nLinkCount = 1;

                for (int i = 2; i < statues.Count; i++)
                {
                    // Climber positions.
                    Vector2 vPlayerCrotch = GetCrotchPosition(statues[i]);
                    Vector2 vPreviousHead = GetTopHeadPosition(statues[i - 1]);

                    // Measuring the distance.
                    float fHeadBag = (vPreviousHead - vPlayerCrotch).LengthSquared();
                    // Compared squared, so 80 units is 6400.
                    if (fHeadBag < maxDistance * maxDistance)
                        nLinkCount++;
                    else
                        nLinkCount = 1;

                    if (nLinkCount >= requiredCount)
                        return true;
                }
            }

            return false;
        }

        public Vector2 GetCrotchPosition(PhysicsShape statue)
        {
            // Offset 56 along sprite 0's local y axis, turned by that sprite's rotation.
            return statue.sprites[0].Position + VectorTools.Rotate(new Vector2(0, 56), statue.sprites[0].Rotation);
        }

        public Vector2 GetTopHeadPosition(PhysicsShape statue)
        {
            return statue.sprites[9].Position + VectorTools.Rotate(new Vector2(0, -29), statue.sprites[9].Rotation);
        }
       
        /// <summary>
        /// Checks to see if the passed climber has moved a large distance while welded. Normally, being welded
        /// tracks whether a climber has both hands stuck. If the player still moves around significantly while
        /// welded, it's an indication that they have to be swinging, which counts a No Hands.
        /// </summary>
        /// <param name="controller">The climber to check.</param>
        /// <param name="shape">The climber's statue.</param>
        /// <returns>True if the climber has moved a great distance while welded; false otherwise.</returns>
        public bool NoHands(PlayerController controller, PhysicsShape shape)
        {
            // The threshold beyond what we will be considered swinging and no hands.
            const float fMaxStandingMovement = 50;

            // While not welded the saved point is kept and not reset, so the next welded frame
            // measures from it.
            if (controller.Welded)
            {
                if (m_bRecordedPosition)
                {
                    // The position of the climber on the current update.
                    Vector2 vLocation = shape.m_phyObjs[0].Position;

                    // We've had a worthwhile movement; level up No Hands.
                    if (CommonComponents.GetFeetFromRange(Math.Abs((vLocation - m_lastStandingPoint).X)) >= fMaxStandingMovement)
                        return true;

                    // Save the position for the next frame.
                    m_lastStandingPoint = vLocation;
                }

                // We've never recorded the position while welded before, so do it so that
                // we can do some subtraction later on.
                else
                {
                    m_lastStandingPoint = shape.m_phyObjs[0].Position;
                    m_bRecordedPosition = true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks to see if the passed climber has rotated more than five full rotations since the last check
        /// while welded.
        /// </summary>
        /// <param name="controller">The controller for the climber.</param>
        /// <param name="shape">The statue for the climber.</param>
        /// <returns>True if the climber has rotated more than five times; false otherwise.</returns>
        public bool Somersaults(PlayerController controller, PhysicsShape shape)
        {
            // How many radians we must exceed from the last checking angle to gain achievement.
            const float fMaxRotate = (float)Math.PI * 10;

            if (controller.Welded)
            {
                // The climber's current angle.
                float fCurAngle = shape.m_phyObjs[0].Rotation;

                // 10π rad is five turns. This compares against the angle from the last welded
                // frame, so the rotation is not summed across frames.
                if (Math.Abs(fCurAngle - m_angle) > fMaxRotate)
                    return true;

                m_angle = fCurAngle;
            }

            return false;
        }

        public bool FreeFalling(PlayerController controller)
        {
            return !controller.Welded;
        }
    }
}
