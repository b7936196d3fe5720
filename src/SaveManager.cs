/*
 * Keeps game settings, team outfits, per-level top-three scores with their poses, input bindings
 * and cosmetic unlock lists in static fields, and stores them in one binary file. Load first calls
 * InitContainers to set defaults and create every container. It then reads the file section by
 * section in exactly the order Save writes it, and falls back to defaults if the binding counts
 * disagree. AddScore inserts a score into a level's ranked table, keeps the two pose dictionaries
 * aligned with it by index, and saves at once. The private list helpers write and read each list
 * as an Int32 count followed by its elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

public static class SaveManager
{
    /// <summary>
    /// These defaults match the values InitContainers resets to. Vibration is only read back from
    /// files whose version is 6 or more and whose key and button sections loaded.
    /// </summary>
    public static bool Vibration = true;

    public static int ResolutionIndex = 1;
    public static int SFXVolume = 7;
    public static int MusicVolume = 7;

    /// <summary>
    /// When true, Load skips the file entirely and leaves the InitContainers defaults in place.
    /// </summary>
    static private bool m_clearSave = false;

    public static bool FullScreen;

    const string saveFile = "MountSave.sav";

    /// <summary>
    /// Exclusive upper bounds for part ids: InitContainers unlocks ids 0 through MAX_FACE - 1 (60
    /// faces), 0 to 40 for hats and 0 to 31 for bodies.
    /// </summary>
    public const int MAX_FACE = 60;
    public const int MAX_HAT = 41;
    public const int MAX_BODY = 32;
    public static bool SafeForWork;
    public static int version;
    /// <summary>
    /// InitContainers sets version to this, so Save stamps each file written after a reset with
    /// this number.
    /// </summary>
    public const int CUR_VER = 12;

    /// <summary>
    /// Parallel to Outfits by index: team i's name is OutfitTeamNames[i] and its outfits are
    /// Outfits[i]. Save writes them together, so both lists must grow together.
    /// </summary>
    public static List<string> OutfitTeamNames;
    public static List<List<TormeBex.OutfitDefinition>> Outfits;
    public static List<int> LockedFaces;
    public static List<int> LockedBodies;
    public static List<int> LockedHats;
    public static List<Microsoft.Xna.Framework.Color> LockedSkinTones;

    public static List<int> UnlockedFaces;
    public static List<int> UnlockedBodies;
    public static List<int> UnlockedHats;
    public static List<Microsoft.Xna.Framework.Color> UnlockedSkinTones;

    /// <summary>
    /// Each is an index into Outfits, or -1 for none. Load resets a saved index to -1 when it is at
    /// or past the loaded team count.
    /// </summary>
    public static int DefaultTeam;
    public static int DefaultTeam2;

    /// <summary>
    /// Load only accepts saved bindings when their count matches the defaults built by
    /// InitContainers (five keys, five buttons).
    /// </summary>
    public static List<Microsoft.Xna.Framework.Input.Keys> KeysUsed;
    public static List<Microsoft.Xna.Framework.Input.Buttons> ButtonsUsed;

    /// <summary>
    /// Keys are the environment number prefixed to the level name (see AddScore). Each score list
    /// holds at most three entries in descending order, and both pose dictionaries hold one entry
    /// per score at the same index under the same key.
    /// </summary>
    public static Dictionary<string, List<float>> Scores;
    public static Dictionary<string, List<List<Microsoft.Xna.Framework.Vector2>>> ScorePosePositions;
    public static Dictionary<string, List<List<float>>> ScorePoseRotations;
    /// <summary>
    /// Set by Load to true when the key or button count in the file did not match and all data was
    /// reset to defaults.
    /// </summary>
    public static bool SaveErr;

    /// <summary>
    /// Writes a level count, then for each level its key, its score list, and two pose sections,
    /// each a count followed by one length-prefixed list per score. Every key in Scores must also
    /// exist in both pose dictionaries or the lookups throw.
    /// </summary>
    static private void WriteScores(BinaryWriter writer)
    {
        int count = Scores.Keys.Count;
        writer.Write(count);

        // The keys are captured once so that index i names the same level across all three
        // dictionary lookups.
        List<string> whichLevels = Scores.Keys.ToList();

        for (int i = 0; i < count; i++)
        {
            writer.Write(whichLevels[i]);

            List<float> scores = Scores[whichLevels[i]];
            SaveManager.WriteList(writer, scores);

            writer.Write(ScorePosePositions[whichLevels[i]].Count);
            for (int j = 0; j < ScorePosePositions[whichLevels[i]].Count; j++)
            {
                WriteList(writer, ScorePosePositions[whichLevels[i]][j]);
            }

            writer.Write(ScorePoseRotations[whichLevels[i]].Count);
            for (int j = 0; j < ScorePoseRotations[whichLevels[i]].Count; j++)
            {
                WriteList(writer, ScorePoseRotations[whichLevels[i]][j]);
            }

        }
    }

    /// <summary>
    /// Mirrors WriteScores. All three dictionaries are cleared first, so the file replaces the
    /// in-memory scores rather than merging with them, and each level is rebuilt in the same read
    /// order.
    /// </summary>
    public static void LoadScores(BinaryReader reader)
    {
        int count = reader.ReadInt32();
        Scores.Clear();
        ScorePoseRotations.Clear();
        ScorePosePositions.Clear();

        for (int i = 0; i < count; i++)
        {
            string s = reader.ReadString();
            // LoadList appends without clearing, so each list is created fresh before filling.
            Scores[s] = new List<float>();
            LoadList(reader, Scores[s]);
            int scoreCount = reader.ReadInt32();

            ScorePosePositions[s] = new List<List<Microsoft.Xna.Framework.Vector2>>();
            for (int j = 0; j < scoreCount; j++)
            {
                ScorePosePositions[s].Add(new List<Microsoft.Xna.Framework.Vector2>());
                LoadList(reader, ScorePosePositions[s][j]);
            }

            int rotCount = reader.ReadInt32();
            ScorePoseRotations[s] = new List<List<float>>();
            for (int j = 0; j < rotCount; j++)
            {
                ScorePoseRotations[s].Add(new List<float>());
                LoadList(reader, ScorePoseRotations[s][j]);
            }
        }
    }

    /// <summary>
    /// Each WriteList overload writes an Int32 count followed by the elements, and the matching
    /// LoadList overload reads them back in the same order.
    /// </summary>
    static private void WriteList(BinaryWriter writer, List<Microsoft.Xna.Framework.Vector2> list)
    {
        writer.Write(list.Count);
        for (int i = 0; i < list.Count; i++)
        {
            writer.Write(list[i].X);
            writer.Write(list[i].Y);
        }
    }

    static private void WriteList(BinaryWriter writer, List<float> list)
    {
        writer.Write(list.Count);
        for (int i = 0; i < list.Count; i++)
        {
            writer.Write(list[i]);
        }
    }

    static private void WriteList(BinaryWriter writer, List<int> list)
    {
        writer.Write(list.Count);
        for (int i = 0; i < list.Count; i++)
        {
            writer.Write(list[i]);
        }
    }

    /// <summary>
    /// Each colour is stored as four bytes in R, G, B, A order, which the Color LoadList reads back
    /// in that order.
    /// </summary>
    static private void WriteList(BinaryWriter writer, List<Microsoft.Xna.Framework.Color> list)
    {
        writer.Write(list.Count);
        for (int i = 0; i < list.Count; i++)
        {
            writer.Write(list[i].R);
            writer.Write(list[i].G);
            writer.Write(list[i].B);
            writer.Write(list[i].A);
        }
    }

    /// <summary>
    /// Appends to the given list rather than replacing its contents; a count of zero leaves the
    /// list unchanged.
    /// </summary>
    static private void LoadList(BinaryReader reader, List<float> list)
    {
        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            list.Add(reader.ReadSingle());
        }
    }

    static private void LoadList(BinaryReader reader, List<Microsoft.Xna.Framework.Vector2> list)
    {
        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            // C# evaluates arguments left to right, so X is read before Y, matching the order
            // WriteList wrote them.
            list.Add(new Microsoft.Xna.Framework.Vector2(reader.ReadSingle(), reader.ReadSingle()));
        }
    }

    static private void LoadList(BinaryReader reader, List<int> list)
    {
        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            list.Add(reader.ReadInt32());
        }
    }

    static private void LoadList(BinaryReader reader, List<Microsoft.Xna.Framework.Color> list)
    {
        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            list.Add(new Microsoft.Xna.Framework.Color(reader.ReadByte(), reader.ReadByte(), reader.ReadByte(), reader.ReadByte()));
        }
    }


    /// <summary>
    /// Writes all state in a fixed order that Load reads back: version, settings, teams, default
    /// teams, scores, keys, buttons, then Vibration. Any change here needs the same change in Load.
    /// </summary>
    public static void Save()
    {
        Logger.Log("Saving...");
        // StreamWriter on a path creates or overwrites the file, so each save replaces the whole
        // previous file.
        BinaryWriter writer = new BinaryWriter(new StreamWriter(saveFile).BaseStream);
        writer.Write(SaveManager.version);

        writer.Write(SaveManager.ResolutionIndex);
        writer.Write(SaveManager.FullScreen);
        writer.Write(SaveManager.SFXVolume);
        writer.Write(SaveManager.MusicVolume);
        writer.Write(SaveManager.SafeForWork);

        Logger.Log("saving outfits " + SaveManager.Outfits.Count);

        writer.Write(Outfits.Count);
        for (int i = 0; i < Outfits.Count; i++)
        {
            // OutfitTeamNames is indexed by the outfit index, so it must have at least
            // Outfits.Count entries.
            writer.Write(OutfitTeamNames[i]);
            writer.Write(Outfits[i].Count);
            for (int j = 0; j < Outfits[i].Count; j++)
            {
                Outfits[i][j].Write(writer);
            }
        }


        Logger.Log("Saving default teams");
        writer.Write(DefaultTeam);
        writer.Write(DefaultTeam2);

        Logger.Log("saving scores");
        WriteScores(writer);

        Logger.Log("saving key layout");

        writer.Write(SaveManager.KeysUsed.Count);
        for (int i = 0; i < SaveManager.KeysUsed.Count; i++)
        {
            // Enum values are stored as their Int32 values and cast back in Load.
            writer.Write((int)SaveManager.KeysUsed[i]);
        }

        Logger.Log("saving buttons used");
        writer.Write(SaveManager.ButtonsUsed.Count);
        for (int i = 0; i < SaveManager.ButtonsUsed.Count; i++)
        {
            writer.Write((int)SaveManager.ButtonsUsed[i]);
        }

        writer.Write(Vibration);

        writer.Close();
    }

    /// <summary>
    /// Everything is reset to defaults first, so the game starts with defaults if no file exists or
    /// m_clearSave is set. Otherwise each section overrides the defaults as it is read.
    /// </summary>
    public static void Load()
    {
        Logger.Log("initializing save data");
        InitContainers();
        BinaryReader reader = null;

        if (File.Exists(saveFile) && !m_clearSave)
        {
            Logger.Log("loading data");
            reader = new BinaryReader(new StreamReader(saveFile).BaseStream);

            int versionTemp = reader.ReadInt32();
            // With a version of 0 the settings block is not read, and reading continues straight
            // on to the team count.
            if (versionTemp != 0)
            {
                ResolutionIndex = reader.ReadInt32();
                Screens.Menus.SettingsMenu.GetRes(ResolutionIndex);
                FullScreen = reader.ReadBoolean();

                SFXVolume = reader.ReadInt32();
                // Applies the loaded volume as a fraction: a stored 7 becomes 0.7.
                SoundManager.volumeMod = SFXVolume / 10f;
                MusicVolume = reader.ReadInt32();

                SafeForWork = reader.ReadBoolean();
            }
            else
            {
                Logger.Log("got version 0 save. Something is wrong");
            }


            int count = reader.ReadInt32();
            Logger.Log("loading teams " + count);

            for (int a = 0; a < count; a++)
            {
                OutfitTeamNames.Add(reader.ReadString());
                SaveManager.Outfits.Add(new List<TormeBex.OutfitDefinition>());
                int all = reader.ReadInt32();
                for (int b = 0; b < all; b++)
                {
                    // Outfits.Last() and Outfits[a] are the same list here, since a new list was
                    // just appended for team a.
                    SaveManager.Outfits.Last().Add(new TormeBex.OutfitDefinition(false));
                    SaveManager.Outfits[a][b].Read(reader);
                }
            }

            Logger.Log("loading default teams ");
            DefaultTeam = reader.ReadInt32();
            DefaultTeam2 = reader.ReadInt32();
            // Only indexes at or past the team count are cleared. With 3 teams loaded, a saved 3
            // becomes -1 while a saved 2 is kept.
            if (DefaultTeam >= Outfits.Count)
            {
                DefaultTeam = -1;
            }
            if (DefaultTeam2 >= Outfits.Count)
            {
                DefaultTeam2 = -1;
            }

            Logger.Log("loading scores");
            LoadScores(reader);

            bool badLoad = false; 

            Logger.Log("loading keys");
            int keyCount = reader.ReadInt32();
            // A count that differs from the five defaults marks the file bad. The key values are
            // then not read, so the remaining sections are skipped.
            if (keyCount == SaveManager.KeysUsed.Count)
            {
                KeysUsed.Clear();
                for (int a = 0; a < keyCount; a++)
                {
                    KeysUsed.Add((Microsoft.Xna.Framework.Input.Keys)reader.ReadInt32());
                }
            }
            else
            {
                badLoad = true;
                Logger.Log("Error: Bad save from keys");
            }

            if (!badLoad)
            {
                Logger.Log("loading buttons");
                int buttonCount = reader.ReadInt32();
                if (buttonCount == SaveManager.ButtonsUsed.Count)
                {
                    ButtonsUsed.Clear();
                    for (int a = 0; a < buttonCount; a++)
                    {
                        SaveManager.ButtonsUsed.Add((Microsoft.Xna.Framework.Input.Buttons)reader.ReadInt32());
                    }
                }
                else
                {
                    badLoad = true;
                    Logger.Log("Error: Bad save from buttons");
                }
            }


            // Files older than version 6 end before this flag, so Vibration keeps its default.
            if (!badLoad && versionTemp >= 6)
            {
                Vibration = reader.ReadBoolean();
            }

            SaveErr = badLoad;
            reader.Close();

            // A bad load resets to defaults and discards everything read so far, including teams
            // and scores. The file on disk stays as it was until the next Save.
            if (badLoad)
            {
                Logger.Log("Trying to fix save");
                InitContainers();
            }
        }
    }

    /// <summary>
    /// Prefixes the level name with the environment, so environment 2 and "Level" are stored under
    /// "2Level". When Steam is connected the score is uploaded as an integer truncated toward zero
    /// (59.9 uploads as 59), before any check on whether it enters the local top three. Save runs
    /// on every call.
    /// </summary>
    public static void AddScore(string name, float score, List<float> poseRotations, List<Microsoft.Xna.Framework.Vector2> posePositions, int environment)
    {
        name = environment + name;
        if (Steam.Manager.IsConnectedSteam)
        {
            Steam.Manager.UploadScore((int)score, name);
        }
        if (!SaveManager.Scores.ContainsKey(name))
        {
            SaveManager.Scores.Add(name, new List<float>());
            SaveManager.ScorePosePositions.Add(name, new List<List<Microsoft.Xna.Framework.Vector2>>());
            SaveManager.ScorePoseRotations.Add(name, new List<List<float>>());
        }

        List<float> list = SaveManager.Scores[name];
        // Finds the first index whose score is lower than the new one. The scan runs downward, so
        // the smallest such index wins, and ties go after equal scores. For [90, 70, 50] and 60
        // the result is 2; for 40 it stays at 3, the list's length.
        int lowestIndex = list.Count;
        for (int i = list.Count - 1; i >= 0; i--)
        {
            if (list[i] < score)
            {
                lowestIndex = i;
            }
        }

        // Only positions 0 to 2 qualify. Inserting 60 gives [90, 70, 60, 50], and index 3 is then
        // removed, leaving [90, 70, 60], with both pose lists cut at the same index.
        if (lowestIndex < 3)
        {
            list.Insert(lowestIndex, score);
            SaveManager.ScorePosePositions[name].Insert(lowestIndex, posePositions);
            SaveManager.ScorePoseRotations[name].Insert(lowestIndex, poseRotations);
            for (int i = 3; i < list.Count; i++)
            {
                list.RemoveAt(i);
                SaveManager.ScorePosePositions[name].RemoveAt(i);
                SaveManager.ScorePoseRotations[name].RemoveAt(i);
            }
        }
        Save();
    }
    /// <summary>
    /// Adds a colour only if it is not already present, so this path never adds duplicates to
    /// UnlockedSkinTones.
    /// </summary>
    private static void AddColor(Microsoft.Xna.Framework.Color c)
    {
        if (!SaveManager.UnlockedSkinTones.Contains(c))
        {
            SaveManager.UnlockedSkinTones.Add(c);
        }
    }

    /// <summary>
    /// Maps version 2 through CUR_VER to fixed display labels; any other value is shown as its
    /// plain number.
    /// </summary>
    public static string VersionString
    {
        get
        {
            if (SaveManager.version == 2)
            {
                return "1.Oh";
            }
            if (SaveManager.version == 3)
            {
                return "1.Oh-kay";
            }
            if (SaveManager.version == 4)
            {
                return "1.Oh-no";
            }
            if (SaveManager.version == 5)
            {
                return "1.hun";
            }
            if (SaveManager.version == 6)
            {
                return "1.hun-k";
            }
            if (SaveManager.version == 7)
            {
                return "1.hun-ky";
            }
            if (SaveManager.version == 8)
            {
                return "Two.0";
            }
            if (SaveManager.version == 9)
            {
                return "Too.1";
            }
            if (SaveManager.version == 10)
            {
                return "Tu.Tu";
            }
            if (SaveManager.version == 11)
            {
                return "Tu.Tu.Tu";
            }
            if (SaveManager.version == CUR_VER)
            {
                return "Tu.Tu.Tree";
            }
            return "" + version;
        }
    }

    /// <summary>
    /// Resets every setting to its default and builds fresh containers, default key and button
    /// bindings, and unlock lists. Load calls it before reading and again after a bad read. It must
    /// run before Save or AddScore, which use these containers.
    /// </summary>
    private static void InitContainers()
    {
        ResolutionIndex = 1;
        FullScreen = true;
        Vibration = true;

        SFXVolume = 7;
        MusicVolume = 7;
        // Keeps the sound volume factor in step with the reset SFXVolume: 7 gives 0.7.
        SoundManager.volumeMod = SFXVolume / 10f;
        version = CUR_VER;

        DefaultTeam = -1;
        DefaultTeam2 = -1;

        SaveManager.LockedBodies = new List<int>();
        SaveManager.LockedFaces = new List<int>();
        SaveManager.LockedHats = new List<int>();
        SaveManager.LockedSkinTones = new List<Microsoft.Xna.Framework.Color>();
        SaveManager.UnlockedBodies = new List<int>();
        SaveManager.UnlockedFaces = new List<int>();
        SaveManager.UnlockedHats = new List<int>();
        SaveManager.UnlockedSkinTones = new List<Microsoft.Xna.Framework.Color>();

        SaveManager.KeysUsed = new List<Microsoft.Xna.Framework.Input.Keys>();

        // Load replaces this list by position, and only when the saved count equals these five
        // entries.
        SaveManager.KeysUsed.Add(Microsoft.Xna.Framework.Input.Keys.W);
        SaveManager.KeysUsed.Add(Microsoft.Xna.Framework.Input.Keys.S);
        SaveManager.KeysUsed.Add(Microsoft.Xna.Framework.Input.Keys.A);
        SaveManager.KeysUsed.Add(Microsoft.Xna.Framework.Input.Keys.D);
        SaveManager.KeysUsed.Add(Microsoft.Xna.Framework.Input.Keys.Space);

        ButtonsUsed = new List<Microsoft.Xna.Framework.Input.Buttons>();

        SaveManager.ButtonsUsed.Add(Microsoft.Xna.Framework.Input.Buttons.Y);
        SaveManager.ButtonsUsed.Add(Microsoft.Xna.Framework.Input.Buttons.B);
        SaveManager.ButtonsUsed.Add(Microsoft.Xna.Framework.Input.Buttons.X);
        SaveManager.ButtonsUsed.Add(Microsoft.Xna.Framework.Input.Buttons.A);
        SaveManager.ButtonsUsed.Add(Microsoft.Xna.Framework.Input.Buttons.Start);

        OutfitTeamNames = new List<string>();
        Outfits = new List<List<TormeBex.OutfitDefinition>>();

        Scores = new Dictionary<string, List<float>>();
        SaveManager.ScorePoseRotations = new Dictionary<string, List<List<float>>>();
        SaveManager.ScorePosePositions = new Dictionary<string, List<List<Microsoft.Xna.Framework.Vector2>>>();

        // Id 0 and Transparent are added first so that each sits at index 0 of its unlock list,
        // ahead of the entries added below.
        SaveManager.UnlockedBodies.Add(0);
        SaveManager.UnlockedFaces.Add(0);
        SaveManager.UnlockedHats.Add(0);
        UnlockedSkinTones.Add(Microsoft.Xna.Framework.Color.Transparent);

        // Two end colours are scaled to the 0 to 1 range that the Vector3 Color constructor
        // expects.
        Microsoft.Xna.Framework.Vector3 s1 = new Microsoft.Xna.Framework.Vector3(253, 200, 158);
        s1 /= 255;
        Microsoft.Xna.Framework.Vector3 s2 = new Microsoft.Xna.Framework.Vector3(68, 34, 6);
        s2 /= 255;

        for (int i = 0; i < 6; i++)
        {
            // Blends in six steps from s1 at i = 0 to s2 at i = 5. At i = 2 the weights are 0.4 on
            // s2 and 0.6 on s1, giving roughly (179, 134, 97) on the 0 to 255 scale.
            UnlockedSkinTones.Add(new Microsoft.Xna.Framework.Color(s2 * (i / 5f) + s1 * ((5 - i) / 5f)));
        }

        // These loops start at 1 because id 0 was added above, giving 60 faces, 41 hats and 32
        // bodies.
        for (int i = 1; i < MAX_FACE; i++)
        {
            SaveManager.UnlockedFaces.Add(i);
        }
        for (int i = 1; i < MAX_HAT; i++)
        {
            SaveManager.UnlockedHats.Add(i);
        }
        for (int i = 1; i < MAX_BODY; i++)
        {
            SaveManager.UnlockedBodies.Add(i);
        }

        UnlockedSkinTones.Add(Microsoft.Xna.Framework.Color.White);
        UnlockedSkinTones.Add(Microsoft.Xna.Framework.Color.Black);
        UnlockedSkinTones.Add(new Microsoft.Xna.Framework.Color(200, 200, 200));
        UnlockedSkinTones.Add(new Microsoft.Xna.Framework.Color(255, 138, 0));
        UnlockedSkinTones.Add(new Microsoft.Xna.Framework.Color(255, 0, 0));
        UnlockedSkinTones.Add(new Microsoft.Xna.Framework.Color(0, 255, 0));
        UnlockedSkinTones.Add(new Microsoft.Xna.Framework.Color(0, 0, 255));
        UnlockedSkinTones.Add(new Microsoft.Xna.Framework.Color(255, 255, 0));
        UnlockedSkinTones.Add(new Microsoft.Xna.Framework.Color(0, 255, 255));
        UnlockedSkinTones.Add(new Microsoft.Xna.Framework.Color(150, 0, 255));
        UnlockedSkinTones.Add(new Microsoft.Xna.Framework.Color(255, 0, 255));
        UnlockedSkinTones.Add(new Microsoft.Xna.Framework.Color(255, 0, 128));
        UnlockedSkinTones.Add(new Microsoft.Xna.Framework.Color(0, 255, 128));
        UnlockedSkinTones.Add(new Microsoft.Xna.Framework.Color(128, 128, 128));
        UnlockedSkinTones.Add(new Microsoft.Xna.Framework.Color(0, 128, 0));
        UnlockedSkinTones.Add(new Microsoft.Xna.Framework.Color(128, 0, 0));
        UnlockedSkinTones.Add(new Microsoft.Xna.Framework.Color(0, 0, 128));
        UnlockedSkinTones.Add(new Microsoft.Xna.Framework.Color(0, 128, 128));
        UnlockedSkinTones.Add(new Microsoft.Xna.Framework.Color(128, 128, 0));
        UnlockedSkinTones.Add(new Microsoft.Xna.Framework.Color(128, 70, 0));
        UnlockedSkinTones.Add(new Microsoft.Xna.Framework.Color(128, 0, 128));
        UnlockedSkinTones.Add(new Microsoft.Xna.Framework.Color(255, 128, 128));
        UnlockedSkinTones.Add(new Microsoft.Xna.Framework.Color(255, 128, 255));
        UnlockedSkinTones.Add(new Microsoft.Xna.Framework.Color(128, 255, 255));
        UnlockedSkinTones.Add(new Microsoft.Xna.Framework.Color(166, 166, 255));
        UnlockedSkinTones.Add(new Microsoft.Xna.Framework.Color(128, 255, 128));
        UnlockedSkinTones.Add(new Microsoft.Xna.Framework.Color(255, 255, 128));
        UnlockedSkinTones.Add(new Microsoft.Xna.Framework.Color(212, 179, 204));
        UnlockedSkinTones.Add(new Microsoft.Xna.Framework.Color(51, 166, 148));
        UnlockedSkinTones.Add(new Microsoft.Xna.Framework.Color(13, 198, 16));
        UnlockedSkinTones.Add(new Microsoft.Xna.Framework.Color(225, 221, 0));
        UnlockedSkinTones.Add(new Microsoft.Xna.Framework.Color(204, 255, 0));
        UnlockedSkinTones.Add(new Microsoft.Xna.Framework.Color(98, 141, 52));
        UnlockedSkinTones.Add(new Microsoft.Xna.Framework.Color(172, 115, 86));
        UnlockedSkinTones.Add(new Microsoft.Xna.Framework.Color(151, 65, 0));
        UnlockedSkinTones.Add(new Microsoft.Xna.Framework.Color(144, 66, 109));
        UnlockedSkinTones.Add(new Microsoft.Xna.Framework.Color(90, 0, 49));
        UnlockedSkinTones.Add(new Microsoft.Xna.Framework.Color(40, 0, 90));
        UnlockedSkinTones.Add(new Microsoft.Xna.Framework.Color(61, 131, 146));
        UnlockedSkinTones.Add(new Microsoft.Xna.Framework.Color(216, 68, 66));
        UnlockedSkinTones.Add(new Microsoft.Xna.Framework.Color(153, 1, 0));
        UnlockedSkinTones.Add(new Microsoft.Xna.Framework.Color(61, 89, 101));
    }
}
