/*
 * Loads four word lists from text files in Init, then builds random names, nicknames and flag
 * sprites from them. First and last names are bucketed by initial, so GetFirstName and GetLastName
 * can pick a name starting with a given letter. Init must run before any getter, since the static
 * lists are only created there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Renderer;
using Microsoft.Xna.Framework;

namespace TormeBex
{
    /// <summary>
    /// Generates names; used for the flags
    /// </summary>
    public static class NameGenerator
    {
        /// <summary>
        /// Name list stuff
        /// </summary>
        private static List<List<string>> m_names;
        /// <summary>
        /// Last names, bucketed by initial in the same way as m_names.
        /// </summary>
        private static List<List<string>> m_namesLast;
        /// <summary>
        /// Noun list stuff
        /// </summary>
        private static List<string> m_nouns;
        private static List<string> m_verbs;
        /// <summary>
        /// Initializes the name generator
        /// </summary>
        public static void Init()
        {
            m_names = new List<List<string>>();
            m_namesLast = new List<List<string>>();

            m_nouns = new List<string>();
            m_verbs = new List<string>();

            // One bucket per letter from A to Z, 26 in all, indexed by the character code minus
            // 65, the code of 'A'.
            for (char c = 'A'; c <= 'Z'; c++)
            {
                m_names.Add(new List<string>());
                m_namesLast.Add(new List<string>());
            }

            Logger.Log("Accessing first name file");
            // Relative file names are resolved against the process's current directory.
            StreamReader read = new StreamReader("firstNames.txt");

            while (!read.EndOfStream)
            {
                string s = read.ReadLine();

                // Empty lines are skipped. Any other line must start with an uppercase ASCII
                // letter, because any other first character gives an index outside 0 to 25 and the
                // list indexer throws.
                if (s.Length > 0)
                {
                    m_names[s[0] - 65].Add(s);
                }
            }

            read.Close();

            Logger.Log("Accessing last name file");
            read = new StreamReader("lastNames.txt");


            while (!read.EndOfStream)
            {
                string s = read.ReadLine();

                if (s.Length > 0)
                {
                    m_namesLast[s[0] - 65].Add(s);
                }
            }

            read.Close();

            Logger.Log("Accessing nouns file");
            read = new StreamReader("nouns.txt");


            while (!read.EndOfStream)
            {
                string s = read.ReadLine();

                if (s.Length > 0)
                {
                    // Nouns and verbs are kept in single flat lists with no bucketing.
                    m_nouns.Add(s);
                }
            }

            read.Close();

            Logger.Log("Accessing verbs file");
            read = new StreamReader("verbs.txt");


            while (!read.EndOfStream)
            {
                string s = read.ReadLine();

                if (s.Length > 0)
                {
                    m_verbs.Add(s);
                }
            }

            read.Close();
        }

        /// <summary>
        /// Gets us a flag!
        /// </summary>
        public static SpriteInstance GetFlag()
        {
            // Picks a numbered sheet and one 300 by 200 cell on it, inset by one pixel to 298 by
            // 198. For example, column 2, row 3 gives a source rectangle starting at (601, 601).
            return TextureContainer.GetSprite("images/flagsheet" + RandomGenConst.GetRandInt(1,6),
                new Rectangle(1 + 300 * RandomGenConst.GetRandInt(0, 3), 1 + 200 * RandomGenConst.GetRandInt(0, 5),298, 198));
        }

        /// <summary>
        /// Returns a nice first name
        /// </summary>
        public static string GetFirstName(char firstInitial)
        {
            // The initial must be an uppercase letter from A to Z; it selects the bucket, and a
            // random index is then taken within that bucket.
            return m_names[firstInitial - 65][RandomGenConst.GetRandInt(0, m_names[firstInitial - 65].Count)];
        }

        /// <summary>
        /// Returns a nice last name
        /// </summary>
        public static string GetLastName(char firstInitial)
        {
            // Works the same way as GetFirstName, but draws from the last-name buckets.
            return m_namesLast[firstInitial - 65][RandomGenConst.GetRandInt(0, m_namesLast[firstInitial - 65].Count)];
        }

        public static string GetNickname()
        {
            // When the random value falls below 0.2, the nickname is "The " plus a noun; otherwise
            // it is a noun, a space and a verb.
            if (RandomGenConst.GetRand(0, 1) < 0.2f)
            {
                return "The " + m_nouns[RandomGenConst.GetRandInt(0, m_nouns.Count)];
            }
                return m_nouns[RandomGenConst.GetRandInt(0, m_nouns.Count)] + " " + 
                    m_verbs[RandomGenConst.GetRandInt(0, m_verbs.Count)];


        }
    }
}
