/*
 * Lays out a tournament bracket from per-round lists of names and draws each entrant's initials
 * joined by lines. The constructor computes every position round by round, deriving each later
 * round from the one before, and calls Link for each matched pair to build white-square line
 * sprites once. Draw then only renders text at the stored positions followed by the prebuilt
 * lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Renderer;

using Microsoft.Xna.Framework;

namespace GameComponents
{
    public class TourneyVisu
    {
        /// <summary>
        /// The outer index is the round and the inner index the slot, and m_positions mirrors this
        /// shape so Draw can index both with the same i and j.
        /// </summary>
        List<List<TournamentName>> m_names;
        List<List<Vector2>> m_positions;
        List<SpriteInstance> m_lines;
        /// <summary>
        /// Horizontal shift for bars drawn in Link's pushed-down case; it drops by 10 per such call
        /// and is never reset, so later bars land further left.
        /// </summary>
        float stretchOff;

        public TourneyVisu(List<List<TournamentName>> names)
        {
            Vector2 startPos = new Vector2(-300, -260);
            float xOffset = 100;
            m_positions = new List<List<Vector2>>();

            m_names = names;
            m_lines = new List<SpriteInstance>();

            // Vertical spacing between rows; a first round with more than 8 entries uses 30
            // instead of 50 so the column stays shorter.
            float yDif = 50;
            if(m_names[0].Count > 8)
            {
                yDif = 30;
            }

            for (int i = 0; i < m_names.Count; i++)
            {
                m_positions.Add(new List<Vector2>());
                for (int j = 0; j < m_names[i].Count; j++)
                {
                    // The first round is a plain column from startPos, e.g. four names land at y
                    // -260, -210, -160 and -110.
                    if (i == 0)
                    {
                        m_positions.Last().Add(startPos);
                        startPos += new Vector2(0, yDif);
                    }
                    else
                    {
                        if (m_names[i - 1].Contains(m_names[i][j]))
                        {
                            // Excludes the unpaired last entry of an odd-sized previous round,
                            // which has no index + 1 partner; such an entrant falls through to the
                            // unmatched placement below.
                            if ((m_names[i - 1].Count % 2 != 1 || m_names[i-1].Last() != m_names[i][j]))
                            {
                                int index = m_names[i - 1].IndexOf(m_names[i][j]);
                                // An even index pairs with the next slot and an odd one with the
                                // previous, and the entry goes to the pair's midpoint 100 to the
                                // right, e.g. slots at -260 and -210 give y -235.
                                if (index % 2 == 0)
                                {
                                    m_positions.Last().Add((m_positions[i - 1][index] + m_positions[i - 1][index + 1]) / 2 + new Vector2(xOffset, 0));
                                    if (m_positions.Last().Count >= 2)
                                    {
                                        // Keeps at least yDif between neighbours in the new round
                                        // by pushing the entry down to exactly yDif below the
                                        // previous one.
                                        if (m_positions.Last().Last().Y < m_positions.Last()[m_positions.Last().Count - 2].Y + yDif)
                                        {
                                            m_positions.Last()[m_positions.Last().Count - 1] = m_positions.Last()[m_positions.Last().Count - 2] + new Vector2(0, yDif);
                                        }
                                    }
                                    Link(m_positions[i - 1][index], m_positions[i - 1][index + 1], m_positions[i][j]);
                                }
                                else
                                {
                                    m_positions.Last().Add((m_positions[i - 1][index] + m_positions[i - 1][index - 1]) / 2 + new Vector2(xOffset, 0));
                                    if (m_positions.Last().Count >= 2)
                                    {
                                        if (m_positions.Last().Last().Y < m_positions.Last()[m_positions.Last().Count - 2].Y + yDif)
                                        {
                                            m_positions.Last()[m_positions.Last().Count - 1] = m_positions.Last()[m_positions.Last().Count - 2] + new Vector2(0, yDif);
                                        }
                                    }
                                    Link(m_positions[i - 1][index - 1], m_positions[i - 1][index], m_positions[i][j]);
                                }
                                continue;
                            }
                        }
                        // Entrants not placed from a pair start at the previous round's first row,
                        // or stack yDif below the last entry already in this round.
                        if (m_positions.Last().Count == 0)
                        {
                            m_positions.Last().Add(m_positions[i - 1][0] + new Vector2(xOffset, 0));
                        }
                        else
                        {
                            m_positions.Last().Add(m_positions.Last().Last() + new Vector2(0, yDif));
                        }
                    }
                }
            }
        }


        private void Link(Vector2 v1, Vector2 v2, Vector2 result)
        {
            float ln = 10;
            // While the result has not been pushed below v2, one 10-wide vertical bar joins v1 to
            // v2, 50 right of the pair's midpoint.
            if (v2.Y >= result.Y)
            {
                m_lines.Add(TextureContainer.GetSprite("images/whitesquare"));
                m_lines.Last().Position = (v1 + v2) / 2 + new Vector2(50, 0);
                m_lines.Last().SurfaceScale = new Vector2(10, (v2 - v1).Y);
            }
            else
            {
                m_lines.Add(TextureContainer.GetSprite("images/whitesquare"));
                m_lines.Last().Position = (v1 + result) / 2 + new Vector2(50, 0);
                // Otherwise the bar spans from v1 down to result, with thickness 4, and its X is
                // fixed at v1.X + 60 plus stretchOff.
                m_lines.Last().Position = new Vector2(v1.X + 60 + stretchOff, m_lines.Last().Position.Y);
                m_lines.Last().SurfaceScale = new Vector2(ln / 2.5f, (result - v1).Y);
                ln = ln / 2.5f;
                stretchOff -= 10;
            }

            Vector2 pos = m_lines.Last().Position;

            // Three horizontal strokes follow, from v1, v2 and result to the bar's X, each ln
            // thick and placed halfway along its span.
            m_lines.Add(TextureContainer.GetSprite("images/whitesquare"));
            m_lines.Last().Position = v1 + new Vector2((pos.X - v1.X)/2,0);
            m_lines.Last().SurfaceScale = new Vector2(pos.X - v1.X + ln, ln);

            m_lines.Add(TextureContainer.GetSprite("images/whitesquare"));
            m_lines.Last().Position = v2 + new Vector2((pos.X - v2.X) / 2, 0);
            m_lines.Last().SurfaceScale = new Vector2(pos.X - v2.X + ln, ln);

            m_lines.Add(TextureContainer.GetSprite("images/whitesquare"));
            m_lines.Last().Position = result + new Vector2((pos.X - result.X) / 2, 0);
            m_lines.Last().SurfaceScale = new Vector2(result.X - pos.X + ln, ln);
        }

        public void Draw(TimeTracker gameTime)
        {
            for (int i = 0; i < m_names.Count; i++)
            {
                for (int j = 0; j < m_names[i].Count; j++)
                {
                    // Each entrant's initials are drawn twice at the same spot, first with the
                    // white font and then with the black one.
                    SceneRenderer.DrawStringCentered(fonts.Blocks_35, m_names[i][j].GetInitials(), m_positions[i][j], Color.White, new Vector2(.5f, .5f), .5f);
                    SceneRenderer.DrawStringCentered(fonts.Blocks_35Black, m_names[i][j].GetInitials(), m_positions[i][j], Color.Black, new Vector2(.5f, .5f), 1);
                }
            }

            for (int i = 0; i < m_lines.Count; i++)
            {
                m_lines[i].Draw(gameTime);
            }
        }

    }
}
