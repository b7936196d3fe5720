/*
 * Runs a single- or double-elimination tournament between shuffled players, one match at a time.
 * The constructor shuffles the roster together with its flags and outfits. Draw chooses the next
 * pair and stores it in player1/player2. HandleInput launches a FieldScreen match for that pair.
 * When the match screen returns, OnRegainFocus reads the result and advances the bracket lists.
 * Each bracket is a list of rounds, and each round lists its entrants in match order, so entries
 * 2k and 2k+1 meet in match k.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renderer;
using Microsoft.Xna.Framework;
using TormeBex;
using PhysicsHandler;
using Microsoft.Xna.Framework.Input;
using VisualMods;
using Microsoft.Xna.Framework.Graphics;
using GameComponents;

namespace Screens
{
    public class Tournament : Screen
    {
        /// <summary>
        /// Index 0 of the winner bracket is the shuffled full roster, which also serves as the
        /// lookup key for m_flags and m_outfits. Later entries are the successive rounds.
        /// </summary>
        List<List<TournamentName>> m_winnerBracket, m_loserBracket;
        /// <summary>
        /// m_iBracket/m_iTurn give the current winner-bracket round and match within it.
        /// m_iBracket2/m_iTurn2 do the same for the loser bracket.
        /// </summary>
        int m_iBracket, m_iTurn, m_iBracket2, m_iTurn2;
        /// <summary>
        /// m_bWinnerBracket selects which bracket the next match comes from. m_losePhase flips on
        /// each completed loser round. m_bNextDone marks that a grand final has already been reset
        /// once.
        /// </summary>
        bool m_bWinnerBracket, m_bDoubleElim, m_losePhase, m_showingLosers, m_bDone, m_bNextDone;

        SpriteInstance m_bg;

        List<SpriteInstance> m_flags;

        TourneyVisu m_visu;
        int m_timer;

        /// <summary>
        /// One outfit list per player, kept parallel to m_flags and to the roster in
        /// m_winnerBracket[0].
        /// </summary>
        List<List<OutfitDefinition>> m_outfits;

        public Tournament(List<TournamentName> playersNames, List<SpriteInstance> flags, bool doubleElim, List<List<OutfitDefinition>> outfits)
            : base(false, false, false)
        {
            ControlManager.ActiveMenuIndex = -1;
            // Input that starts a match is ignored until this 2000 ms delay runs out in
            // HandleInput.
            m_timer = 2000;
            m_visu = null;
            m_bg = TextureContainer.GetSprite("images/menuBg", new Vector2(), -1000f);
            m_flags = flags;
            m_outfits = outfits;


            m_bDoubleElim = doubleElim;
            m_winnerBracket = new List<List<TournamentName>>();
            m_loserBracket = new List<List<TournamentName>>();

            m_winnerBracket.Add(new List<TournamentName>());
            m_loserBracket.Add(new List<TournamentName>());
            for (int tLoop = 0; tLoop < playersNames.Count; tLoop++)
                m_winnerBracket[0].Add(playersNames[tLoop]);

            List<TournamentName> newNames = new List<TournamentName>();
            List<SpriteInstance> newFlags = new List<SpriteInstance>();
            List<List<OutfitDefinition>> newOutfits = new List<List<OutfitDefinition>>();

            // Shuffle: take a random remaining entry and insert it at a random position in the new
            // lists. The same r and insertLoc are applied to names, flags and outfits so the three
            // stay aligned by index. Because m_flags and m_outfits still reference the caller's
            // lists, those lists are emptied by the removals.
            do
            {
                int r = RandomGenConst.GetRandInt(0, m_winnerBracket[0].Count);
                int insertLoc = RandomGenConst.GetRandInt(0, newNames.Count);
                newNames.Insert(insertLoc, m_winnerBracket[0][r]);
                newFlags.Insert(insertLoc, m_flags[r]);
                newOutfits.Insert(insertLoc, m_outfits[r]);
                m_winnerBracket[0].RemoveAt(r);
                m_flags.RemoveAt(r);
                m_outfits.RemoveAt(r);
            }
            while (m_winnerBracket[0].Count > 0);

            m_flags = newFlags;
            m_winnerBracket[0] = newNames;
            m_outfits = newOutfits;
            m_bWinnerBracket = true;
        }

        public override void HandleInput(TimeTracker gameTime)
        {
            // The countdown runs every frame, including while a bracket view is open.
            m_timer -= gameTime.ElapsedMilli;
            if (m_visu != null)
            {
                // The bracket view stays open only while some pad among the four still holds a
                // trigger. Releasing every trigger closes it.
                bool flag = true;
                for (int gpLoop = 0; gpLoop < 4; gpLoop++)
                    if (ControlManager.HoldingButton(gpLoop, Buttons.RightTrigger) || ControlManager.HoldingButton(gpLoop, Buttons.LeftTrigger))
                        flag = false;
                if (flag)
                    m_visu = null;
            }
            else
            {
                // Holding LT opens the winner-bracket view and RT the loser-bracket view. If two
                // pads hold different triggers, the later pad in the loop wins.
                for (int gpLoop = 0; gpLoop < 4; gpLoop++)
                {
                    if (ControlManager.HoldingButton(gpLoop, Buttons.LeftTrigger))
                        m_visu = new TourneyVisu(m_winnerBracket);
                    if (ControlManager.HoldingButton(gpLoop, Buttons.RightTrigger))
                        m_visu = new TourneyVisu(m_loserBracket);
                }

                if (ControlManager.KeyPressed(Keys.A))
                    m_showingLosers = !m_showingLosers;

                if (m_timer < 0)
                    for (int gpLoop = 0; gpLoop < 4; gpLoop++)
                        if (ControlManager.PressedActivate(gpLoop) || ControlManager.PressedStart(gpLoop))
                        {
                            // Once a champion exists, confirming leaves the tournament and opens
                            // the top menu instead of starting a match.
                            if (m_bDone)
                            {
                                ScreenStorage.PopScreen("");
                                new Screens.Menus.TopMenu();
                            }
                            else
                            {
                                // player1 and player2 were chosen by the latest Draw call. Their
                                // flags and outfits are found through their index in the shuffled
                                // roster.
                                List<TournamentName> tempNames = new List<TournamentName>();
                                tempNames.Add(player1);
                                tempNames.Add(player2);
                                List<SpriteInstance> tempFlags = new List<SpriteInstance>();
                                tempFlags.Add(m_flags[m_winnerBracket[0].IndexOf(player1)]);
                                tempFlags.Add(m_flags[m_winnerBracket[0].IndexOf(player2)]);
                                List<List<OutfitDefinition>> tempOuits = new List<List<OutfitDefinition>>();
                                tempOuits.Add(m_outfits[m_winnerBracket[0].IndexOf(player1)]);
                                tempOuits.Add(m_outfits[m_winnerBracket[0].IndexOf(player2)]);
                                List<Color> tempColors = new List<Color>();
                                tempColors.Add(new Color(RandomGenConst.GetRand(0f, 1f), RandomGenConst.GetRand(0f, 1f), RandomGenConst.GetRand(0f, 1f)));
                                tempColors.Add(new Color(RandomGenConst.GetRand(0f, 1f), RandomGenConst.GetRand(0f, 1f), RandomGenConst.GetRand(0f, 1f)));
                                // Each side gets a fresh random colour, with every channel drawn
                                // from 0 to 1.
                                new FieldScreen(tempNames, tempFlags, tempColors, GAME_MODES.BASIC_MIN, new RoundOptions(), tempOuits, -1, null, 0, true, 8, true);
                            }
                        }
            }
        }

        public override void OnRegainFocus(string applicatorInfo)
        {
            // The match screen reports "2" when the second player won. Any other value, including
            // "1", counts as the first player winning.
            int pWinner = 0;
            if (applicatorInfo == "1")
                pWinner = 0;
            else if (applicatorInfo == "2")
                pWinner = 1;

            if(!m_bDone)
            {
                // In double elimination, play moves to the loser bracket when the winner bracket
                // is down to one player and the loser bracket still has several. It returns to the
                // winner bracket when the loser bracket is down to one.
                if (m_bDoubleElim)
                {
                    if (m_winnerBracket[m_iBracket].Count == 1 && m_loserBracket[m_iBracket2].Count > 1)
                        m_bWinnerBracket = false;
                    if (m_loserBracket[m_iBracket2].Count == 1)
                        m_bWinnerBracket = true;
                }

                // Grand final between the two bracket champions. If the winner-bracket champion
                // wins, the tournament ends. Otherwise the loser-bracket champion takes the winner
                // slot and the beaten player drops into a new loser round, setting up a second
                // final that ends the tournament whatever its result.
                if (m_bDoubleElim && m_winnerBracket[m_iBracket].Count == 1 && m_loserBracket[m_iBracket2].Count == 1)
                {
                    TournamentName name1 = m_winnerBracket.Last().Last();
                    TournamentName name2 = m_loserBracket.Last().Last();
                    m_winnerBracket.Add(new List<TournamentName>());
                    if(pWinner == 0)
                    {
                        m_winnerBracket.Last().Add(name1);
                        m_bDone = true;
                    }
                    else
                    {
                        m_winnerBracket.Last().Add(name2);
                        m_loserBracket.Add(new List<TournamentName>());
                        m_loserBracket.Last().Add(name1);
                        if (m_bNextDone)
                            m_bDone = true;
                        m_bNextDone = true;
                    }
                }
                else if (m_bWinnerBracket)
                {
                    TournamentName name1 = m_winnerBracket[m_iBracket][m_iTurn * 2];
                    TournamentName name2 = m_winnerBracket[m_iBracket][m_iTurn * 2 + 1];
                    // The next round's list is created on the first match of a round and reused
                    // for the rest.
                    if (m_winnerBracket.Count <= m_iBracket + 1)
                        m_winnerBracket.Add(new List<TournamentName>());
                    if (pWinner == 0)
                    {
                        m_winnerBracket.Last().Add(name1);
                        if (m_bDoubleElim)
                        {
                            // Players dropping out of round 0 are appended to the loser bracket in
                            // order. Later dropouts are inserted at position m_iTurn*2 of the last
                            // loser round, so each one is paired with a player already waiting
                            // there.
                            if (m_iBracket == 0)
                                m_loserBracket.Last().Add(name2);
                            else
                                m_loserBracket.Last().Insert(m_iTurn * 2, name2);
                        }
                    }
                    else
                    {
                        m_winnerBracket.Last().Add(name2);
                        if (m_bDoubleElim)
                        {
                            if (m_iBracket == 0)
                                m_loserBracket.Last().Add(name1);
                            else
                                m_loserBracket.Last().Insert(m_iTurn * 2, name1);
                        }
                    }

                    m_iTurn++;
                    // Bye for odd rounds: when the current round has an odd count and the first
                    // winner was just recorded, the round's last entrant moves up front. With 5
                    // players, after match one the next round is [P5, W1], and after match two it
                    // is [P5, W1, W2].
                    if (m_winnerBracket[m_iBracket].Count % 2 == 1 && m_winnerBracket.Last().Count == 1)
                        m_winnerBracket.Last().Insert(0, m_winnerBracket[m_iBracket].Last());
                    // The round is complete once the next round holds ceil(n/2) entrants, e.g. 3
                    // for 5 players or 2 for 4.
                    if (m_winnerBracket.Last().Count == (int)Math.Ceiling(m_winnerBracket[m_iBracket].Count / 2f))
                    {
                        if(m_bDoubleElim)
                        {
                            // After each full winner round, double elimination switches to the
                            // loser bracket unless that bracket's current round has only one
                            // player.
                            m_bWinnerBracket = false;
                            if(m_loserBracket[m_iBracket2].Count == 1)
                                m_bWinnerBracket = true;
                        }

                        m_iBracket++;
                        m_iTurn = 0;

                        // In single elimination, a round reduced to one player is the champion.
                        if (!m_bDoubleElim)
                            if (m_winnerBracket[m_iBracket].Count == 1)
                                m_bDone = true;
                    }
                }
                else
                {
                    TournamentName name1 = m_loserBracket[m_iBracket2][m_iTurn2 * 2];
                    TournamentName name2 = m_loserBracket[m_iBracket2][m_iTurn2 * 2 + 1];
                    if (m_loserBracket.Count <= m_iBracket2 + 1)
                        m_loserBracket.Add(new List<TournamentName>());
                    if (pWinner == 0)
                        m_loserBracket.Last().Add(name1);
                    else
                        m_loserBracket.Last().Add(name2);

                    m_iTurn2++;
                    // Same odd-count bye rule as the winner bracket, applied to the current loser
                    // round.
                    if (m_loserBracket[m_iBracket2].Count % 2 == 1 && m_loserBracket.Last().Count == 1)
                        m_loserBracket.Last().Insert(0, m_loserBracket[m_iBracket2].Last());
                    if (m_loserBracket.Last().Count == (int)Math.Ceiling(m_loserBracket[m_iBracket2].Count / 2f))
                    {
                        // m_losePhase flips on each finished loser round, so the winner bracket
                        // resumes after every second loser round, or sooner when the loser round
                        // is down to one.
                        m_losePhase = !m_losePhase;
                        if (m_losePhase)
                            m_bWinnerBracket = true;

                        m_iBracket2++;
                        m_iTurn2 = 0;
                        if(m_loserBracket[m_iBracket2].Count == 1)
                            m_bWinnerBracket = true;
                    }
                }
            }

            base.OnRegainFocus(applicatorInfo);
        }

        public override void Update(TimeTracker gameTime)
        {
        }

        /// <summary>
        /// Set by Draw each frame and read by HandleInput, so a match can start only after at least
        /// one Draw has picked the pair.
        /// </summary>
        TournamentName player1, player2;
        public override void Draw(TimeTracker gameTime)
        {
            m_bg.Draw(gameTime);
            // Resets the camera to the origin at unit zoom so the fixed screen positions below
            // line up.
            SceneRenderer.MoveCamera(new Vector2(), 0f, 1f);
            if (m_visu != null)
            {
                m_visu.Draw(gameTime);
                return;
            }
            if (m_bDone)
            {
                // Each label is drawn in three passes. Pass 0 is black, since its colour is scaled
                // by 0. Pass 1 is bold and coloured by the flicker value. Pass 2 is a
                // half-transparent black bold shadow offset by (10,10). The depth argument changes
                // per pass, so the passes stack at slightly different depths.
                for (int erd = 0; erd < 3; erd++)
                {
                    fonts tempFont = fonts.vera32;
                    Vector2 tempPos = new Vector2();
                    float twinkleVal = TextDrawFlickerManager.GetVal();
                    Color white = new Color(twinkleVal * erd, twinkleVal * erd, twinkleVal * erd);
                    if (erd == 1)
                        tempFont = fonts.veraBd32;
                    if (erd == 2)
                    {
                        tempFont = fonts.veraBd32;
                        tempPos = new Vector2(10, 10);
                        white = Color.Black;
                        white.A = 128;
                    }
                    SceneRenderer.DrawStringCentered(tempFont, "winner", new Vector2() + tempPos, white, 100-erd);
                    SceneRenderer.DrawStringCentered(tempFont, m_winnerBracket.Last().Last().GetFullName(), new Vector2(0, 50) + tempPos, white, new Vector2(0.7f), 100 - erd);
                    SceneRenderer.DrawString(tempFont, "LT - Show Winners Bracket", new Vector2(-500f, 260), white, new Vector2(0.4f), 100 + (1-erd));
                    if (m_bDoubleElim)
                        SceneRenderer.DrawString(tempFont, "RT - Show Losers Bracket", new Vector2(-500f, 280), white, new Vector2(0.4f), 100 + (1 - erd));
                }
            }
            else
            {
                // Uses the same selection order as OnRegainFocus, so the pair shown is the pair
                // whose result OnRegainFocus will record.
                if (m_bDoubleElim && m_winnerBracket[m_iBracket].Count == 1 && m_loserBracket[m_iBracket2].Count == 1)
                {
                    player1 = m_winnerBracket.Last().Last();
                    player2 = m_loserBracket.Last().Last();
                }
                else if (m_bWinnerBracket)
                {
                    player1 = m_winnerBracket[m_iBracket][m_iTurn * 2];
                    player2 = m_winnerBracket[m_iBracket][m_iTurn * 2 + 1];
                }
                else
                {
                    player1 = m_loserBracket[m_iBracket2][m_iTurn2 * 2];
                    player2 = m_loserBracket[m_iBracket2][m_iTurn2 * 2 + 1];
                }
                for (int erd = 0; erd < 3; erd++)
                {
                    fonts tempFont = fonts.vera32;
                    Vector2 tempPos = new Vector2();
                    float twinkleVal = TextDrawFlickerManager.GetVal();
                    Color white = new Color(twinkleVal * erd, twinkleVal * erd, twinkleVal * erd);
                    if (erd == 1)
                        tempFont = fonts.veraBd32;
                    if (erd == 2)
                    {
                        tempFont = fonts.veraBd32;
                        tempPos = new Vector2(10, 10);
                        white = Color.Black;
                        white.A = 128;
                    }
                    SceneRenderer.DrawStringCentered(tempFont, "next match", new Vector2(0, -100f) + tempPos, white, 100 + (1 - erd));
                    SceneRenderer.DrawStringCentered(tempFont, player1.GetFullName(), new Vector2(0, -30) + tempPos, white, new Vector2(0.7f), 100 + (1 - erd));
                    SceneRenderer.DrawStringCentered(tempFont, "vs", new Vector2(0, 40f) + tempPos, white, 100 + (1 - erd));
                    SceneRenderer.DrawStringCentered(tempFont, player2.GetFullName(), new Vector2(0, 110) + tempPos, white, new Vector2(0.7f), 100 + (1 - erd));
                    SceneRenderer.DrawString(tempFont, "LT - Show Winners Bracket", new Vector2(-500f, 260), white, new Vector2(0.4f), 100 + (1-erd));
                    if (m_bDoubleElim)
                        SceneRenderer.DrawString(tempFont, "RT - Show Losers Bracket", new Vector2(-500f, 280), white, new Vector2(0.4f), 100 + (1 - erd));
                }

                // Flags are found through the player's index in the shuffled roster. Player one's
                // flag goes top-left and player two's bottom-right, each at width scale 300.
                m_flags[m_winnerBracket[0].IndexOf(player1)].WidthScale = 300;
                m_flags[m_winnerBracket[0].IndexOf(player1)].Position = new Vector2(-350, -200);
                m_flags[m_winnerBracket[0].IndexOf(player1)].Draw(gameTime);
                m_flags[m_winnerBracket[0].IndexOf(player2)].WidthScale = 300;
                m_flags[m_winnerBracket[0].IndexOf(player2)].Position = new Vector2(350, 220);
                m_flags[m_winnerBracket[0].IndexOf(player2)].Draw(gameTime);
            }
        }
    }
}
