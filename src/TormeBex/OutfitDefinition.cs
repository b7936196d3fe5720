/*
 * Holds one player's outfit as numeric face, hat and body item codes, an optional skin tone and
 * optional custom image paths, and turns it into stickers on a PhysicsShape or into a single
 * preview sprite. A one-time import reads a TeamInfo.txt text file into SaveManager's per-team
 * outfit lists, moves the custom images it names into custom_heads/ or custom_bodies/, deletes the
 * text file and saves. Write and Read store the same fields in one fixed binary order, preceded by
 * a version int. ApplyToModel either returns a preview sprite for the first item it meets or
 * sticks every chosen item onto the body. It then adds the default eyes, mouth, nipples, bikini
 * and bands that no item turned off, and in safe-for-work mode replaces all of that with a fixed
 * suit look.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using System.IO;
using Renderer;
using Microsoft.Xna.Framework.Graphics;
using GameComponents;

namespace TormeBex
{
    /// <summary>
    /// Describes the face, hat, body and skin tone worn by a player.
    /// </summary>
    public class OutfitDefinition
    {
        /// <summary>
        /// Face item code; 0 means no face item. ApplyToModel has cases for codes 1 to 59 and sends
        /// any other positive code to its default case, which uses the same rectangle and eye
        /// handling as code 12.
        /// </summary>
        public int Face;
        /// <summary>
        /// Hat item code; 0 means no hat. ApplyToModel has cases for codes 1 to 40, and any other
        /// positive code adds no hat sticker.
        /// </summary>
        public int Hat;
        /// <summary>
        /// Body item code; 0 means none, and it is ignored whenever CustomBody is non-empty. Codes
        /// 1 to 31 have cases; higher codes fall to an empty default case.
        /// </summary>
        public int Body;
        /// <summary>
        /// Skin color override. An alpha of 0, as in the Transparent default, means the caller's
        /// color is kept; any other alpha replaces that color in ApplyToModel.
        /// </summary>
        public Color SkinTone;
        /// <summary>
        /// Path of a custom face image, or empty when unused. Paths imported from TeamInfo.txt
        /// always carry the custom_heads/ prefix. It must not be null, because Write hands it to
        /// BinaryWriter.Write(string) and IsNil compares it with "".
        /// </summary>
        public string CustomFace;
        /// <summary>
        /// Path of a custom body image, or empty when unused. Imported paths always carry the
        /// custom_bodies/ prefix, and the same non-null rule as CustomFace applies.
        /// </summary>
        public string CustomBody;
        /// <summary>
        /// Imports team outfits from TeamInfo.txt in the working directory when that file exists,
        /// then saves through SaveManager in either case. The file is line based: a line "Team
        /// &lt;name&gt;" starts a team, and the next line holds how many outfits follow. Each
        /// outfit is a run of field-name lines, each followed by its value lines, and ends with a
        /// line "!". Only teams with at most 20 outfits are added, and each outfit goes into the
        /// list added last to SaveManager.Outfits.
        /// </summary>
        public static void ReadOutfitPreLoad()
        {
            if (File.Exists("TeamInfo.txt"))
            {
                // Reports the import before any parsing starts, so a later parse failure still
                // leaves this log line.
                Logger.Log("Found a TeamInfo file");
                StreamReader sr = new StreamReader("TeamInfo.txt");
                // EndOfStream is checked before each team header, so the header ReadLine here
                // never returns null; the reads inside a team have no such check.
                while (!sr.EndOfStream)
                {
                    string temp = sr.ReadLine();
                    // An ordinal comparison keeps the prefix test independent of culture. Lines
                    // that do not start with "Team " are skipped, including every line of a team
                    // rejected by the size check, unless one of them itself starts with "Team ".
                    if (temp.StartsWith("Team ", StringComparison.Ordinal))
                    {
                        // Everything after the five-character prefix becomes the name; for example
                        // "Team Red Fox" gives "Red Fox".
                        string OutfitTeamName = temp.Substring(5);
                        // The count is parsed from the line right after the header; a non-numeric
                        // line makes int.Parse throw, and the exception leaves this method.
                        int NumUses = int.Parse(sr.ReadLine());
                        // A team with more than 20 outfits is not added. Its outfit lines are then
                        // read by the outer loop and ignored, as described above.
                        if (NumUses <= 20)
                        {
                            // The outfit list and the team name are added together, so index i in
                            // Outfits and index i in OutfitTeamNames always describe the same
                            // team.
                            SaveManager.Outfits.Add(new List<OutfitDefinition>());
                            SaveManager.OutfitTeamNames.Add(OutfitTeamName);
                            for (int i = 0; i < NumUses; i++)
                            {
                                // Each outfit starts from a non-random nil outfit, so any field
                                // the file does not list keeps its empty default.
                                OutfitDefinition od = new OutfitDefinition(false);
                                string fieldName = sr.ReadLine();
                                // Unknown field names are read and ignored. Their value lines are
                                // not skipped on purpose; they come back as field names on the
                                // next pass and are ignored too unless they happen to match a
                                // known name. If the stream ends before "!", ReadLine returns null
                                // and the Equals call throws.
                                while (fieldName != "!")
                                {
                                    if(fieldName.Equals("FaceImg"))
                                    {
                                        // The value is a file name relative to the working
                                        // directory.
                                        od.CustomFace = sr.ReadLine();
                                        // When the named image is in the working directory, it is
                                        // moved into custom_heads/, so a later import no longer
                                        // finds it there. If the image is absent, the path is
                                        // still rewritten to point into that folder.
                                        if (File.Exists(od.CustomFace))
                                        {
                                            // File.Move throws when the destination already
                                            // exists, so an older copy with the same name is
                                            // deleted first and the new file replaces it.
                                            // custom_heads/ must already exist for the move to
                                            // succeed.
                                            if (!File.Exists("custom_heads/" + od.CustomFace))
                                            {
                                                File.Move(od.CustomFace, "custom_heads/" + od.CustomFace);
                                            }
                                            else
                                            {
                                                File.Delete("custom_heads/" + od.CustomFace);
                                                File.Move(od.CustomFace, "custom_heads/" + od.CustomFace);
                                            }
                                        }
                                        // The stored path carries the folder prefix; for example
                                        // "me.png" becomes "custom_heads/me.png", and ApplyToModel
                                        // later checks that path with File.Exists.
                                        od.CustomFace = "custom_heads/" + od.CustomFace;
                                    }
                                    else if (fieldName.Equals("BodyImg"))
                                    {
                                        // Handled the same way as FaceImg, with custom_bodies/ as
                                        // the target folder, which must also exist.
                                        od.CustomBody = sr.ReadLine();
                                        if (File.Exists(od.CustomBody))
                                        {
                                            if (!File.Exists("custom_bodies/" + od.CustomBody))
                                            {
                                                File.Move(od.CustomBody, "custom_bodies/" + od.CustomBody);
                                            }
                                            else
                                            {
                                                File.Delete("custom_bodies/" + od.CustomBody);
                                                File.Move(od.CustomBody, "custom_bodies/" + od.CustomBody);
                                            }
                                        }
                                        od.CustomBody = "custom_bodies/" + od.CustomBody;
                                    }
                                    else if(fieldName.Equals("FaceNum"))
                                    {
                                        // FaceNum, HatNum and BodyNum each take one integer line,
                                        // and int.Parse throws on anything else.
                                        od.Face = int.Parse(sr.ReadLine());
                                    }
                                    else if (fieldName.Equals("HatNum"))
                                    {
                                        // The stored value is not range-checked here; ApplyToModel
                                        // decides what an out-of-range hat code does.
                                        od.Hat = int.Parse(sr.ReadLine());
                                    }
                                    else if (fieldName.Equals("BodyNum"))
                                    {
                                        // A body code of 0 keeps the outfit free of a body item,
                                        // the same as leaving the field out.
                                        od.Body = int.Parse(sr.ReadLine());
                                    }
                                    else if (fieldName.Equals("Color"))
                                    {
                                        // Color takes three more lines, read in order as red,
                                        // green and blue. The three-int Color constructor sets
                                        // full alpha, so an imported color always overrides the
                                        // caller's skin color in ApplyToModel.
                                        od.SkinTone = new Color(int.Parse(sr.ReadLine()), int.Parse(sr.ReadLine()), int.Parse(sr.ReadLine()));
                                    }
                                    // Reads the next field name, or the closing "!".
                                    fieldName = sr.ReadLine();
                                }
                                // Adds the finished outfit to the list this team just added, which
                                // is the last one in Outfits.
                                SaveManager.Outfits.Last().Add(od);
                            }
                        }
                    }
                }
                // A negative DefaultTeam means no team is chosen yet. It becomes the index of the
                // last list in Outfits; for example, with three lists it becomes 2.
                if (SaveManager.DefaultTeam < 0)
                {
                    SaveManager.DefaultTeam = SaveManager.Outfits.Count - 1;
                }
                // Closing the reader first releases the file handle so the file can be deleted.
                // Deleting it means the same TeamInfo.txt is imported only once.
                sr.Close();
                File.Delete("TeamInfo.txt");
            }
            // Saves on every call, whether or not a file was imported.
            SaveManager.Save();
        }

        /// <summary>
        /// Serializes the outfit in a fixed order that Read mirrors field for field. That order is
        /// an int version 0, three int codes, four color bytes R, G, B and A, then the two paths as
        /// length-prefixed strings. Adding a field means changing both methods in the same
        /// position.
        /// </summary>
        public void Write(BinaryWriter writer)
        {
            //We don't need to preserve backwards compatibility with v0.06, so version 0 is the default version from now on.
            writer.Write(0);
            //Write rest of the fields.
            writer.Write(Face);
            writer.Write(Hat);
            writer.Write(Body);
            // Each color component is a byte and takes one byte in the stream. Alpha is kept, so a
            // Transparent tone is still nil after a round trip.
            writer.Write(SkinTone.R);
            writer.Write(SkinTone.G);
            writer.Write(SkinTone.B);
            writer.Write(SkinTone.A);
            // BinaryWriter.Write(string) rejects null, so both paths must be at least empty
            // strings; the constructor makes them so.
            writer.Write(CustomFace);
            writer.Write(CustomBody);
        }
        /// <summary>
        /// Reads what Write produced, in the same order. A stream written with any other layout
        /// shifts every field read after the difference.
        /// </summary>
        public void Read(BinaryReader reader)
        {
            // The version int is read only to move past it; its value is not checked.
            reader.ReadInt32();
            Face = reader.ReadInt32();
            Hat = reader.ReadInt32();
            Body = reader.ReadInt32();
            // The four components are assigned one by one onto the SkinTone field, which restores
            // the alpha that IsNil and ApplyToModel depend on.
            SkinTone.R = reader.ReadByte();
            SkinTone.G = reader.ReadByte();
            SkinTone.B = reader.ReadByte();
            SkinTone.A = reader.ReadByte();
            CustomFace = reader.ReadString();
            CustomBody = reader.ReadString();
        }
        
        /// <summary>
        /// Creates a nil outfit; the randomized parameter tells it to randomly set itself up or not.
        /// </summary>
        public OutfitDefinition(bool randomized)
        {
            // Every outfit starts nil: empty paths, zero codes and a Transparent tone, which is
            // exactly the state IsNil tests for.
            CustomBody = "";
            CustomFace = "";
            Face = Hat = Body = 0;
            SkinTone = Color.Transparent;
            // When randomized is true, the outfit changes only if GetRandInt(0,5) returns 0;
            // otherwise it stays nil. At most one of skin tone, face, hat or body is set.
            if (randomized && RandomGenConst.GetRandInt(0,5) == 0)
            {
                // Inside that branch, a GetRand() result below 0.1 picks a random skin tone
                // instead of an item.
                if(RandomGenConst.GetRand() < 0.1f)
                {
                    // Each channel comes from GetRandInt(0,256). The three-int constructor sets
                    // full alpha, so this tone is never Transparent and IsNil returns false.
                    SkinTone = new Color(RandomGenConst.GetRandInt(0,256),RandomGenConst.GetRandInt(0,256),RandomGenConst.GetRandInt(0,256));
                }
                else
                {
                    // A single draw is split over three ranges whose sizes come from the sums 60,
                    // 41 and 32, which add up to 133.
                    int clothing = RandomGenConst.GetRandInt(1, 60 + 41 + 32);
                    // Values 1 to 59 map straight to a face code; for example, a draw of 17 gives
                    // Face 17.
                    if (clothing < 60)
                    {
                        Face = clothing;
                    }
                    else if (clothing < 60 + 41)
                    {
                        // Values from 60 up to 100 become a hat code minus 60; for example, 75
                        // gives Hat 15. A draw of exactly 60 gives Hat 0, which leaves the outfit
                        // nil.
                        Hat = clothing - 60;
                    }
                    else
                    {
                        // The remaining values become a body code minus 101; for example, 110
                        // gives Body 9. A draw of 101 gives Body 0.
                        Body = clothing - 60 - 41;
                    }
                }
            }
        }

        /// <summary>
        /// True only for the exact state the constructor sets up. Any nonzero code, non-transparent
        /// tone or non-empty path makes it false. A tone with alpha 0 but a nonzero channel is not
        /// equal to Transparent, so it is not nil either.
        /// </summary>
        public bool IsNil { get { return Face == 0 && Hat == 0 && Body == 0 && SkinTone == Color.Transparent && CustomFace == "" && CustomBody == ""; } }

        /// <summary>
        /// Builds a preview from one rectangle of the images/humanClean sheet and sets FlatColor on
        /// it. Every early preview return in ApplyToModel goes through here; only the final
        /// fallback does not.
        /// </summary>
        public SpriteInstance GetSprite(Rectangle r)
        {
            SpriteInstance btex = TextureContainer.GetSprite("images/humanClean", r, new Vector2());
            btex.FlatColor = true;
            return btex;
        }

        /// <summary>
        /// Works in two modes. With returnSprite true, it still runs ApplyBody and ApplySkinTone
        /// for a non-null body, then returns a preview for the first set item in this order: custom
        /// face, face code, hat code 1 to 40, custom body, body code. If none of those returns, a
        /// fixed fallback is returned. With returnSprite false, it sticks the items onto body, adds
        /// the defaults no item turned off, and returns null. c tints the colored items and the
        /// default bands.
        /// </summary>
        public SpriteInstance ApplyToModel(PhysicsShape body, Color newColor, Color c, bool returnSprite)
        {
            // An alpha above 0 marks an explicit tone. Transparent has alpha 0, so nil outfits
            // keep the caller's newColor.
            if (SkinTone.A > 0)
            {
                newColor = SkinTone;
            }
            // Only this call and the ApplySkinTone call check body for null. The item stickers and
            // the default features use body directly, so it must be non-null whenever returnSprite
            // is false.
            if(body != null)
                BodyApplicators.ApplyBody(body);
            // The random face layout is drawn on every call, previews included, so one outfit gets
            // different eyes and mouth each time it is applied. The eye values feed ApplyEyes and
            // the eye-patch position; the mouth values feed ApplyMouth.
            int eye_space_x = RandomGenConst.GetRandInt(4,8);
            int eye_x = RandomGenConst.GetRandInt(9,17);
            int eye_y = RandomGenConst.GetRandInt(4,9);
            int eye_y_change = RandomGenConst.GetRandInt(-5,6);
            int mouth_len = RandomGenConst.GetRandInt(5,20);
            int mouth_bend = RandomGenConst.GetRandInt(-8,8);
            int mouth_l_x = RandomGenConst.GetRandInt(6,16);
            // Drawing the right end from mouth_l_x upward keeps it at or to the right of the left
            // end; for example, a left end of 10 gives a right end of 10 or more.
            int mouth_r_x = RandomGenConst.GetRandInt(mouth_l_x,18);
            // Whenever GetRand() exceeds 0.33, the eye tilt and the mouth bend are both zeroed, so
            // only the remaining draws keep a tilted eye line and a bent mouth.
            if (RandomGenConst.GetRand() > 0.33f)
            {
                eye_y_change = 0;
                mouth_bend = 0;
            }
            // This chest position is shared by ApplyNipples and the sticker for body code 2.
            int nip_x = RandomGenConst.GetRandInt(24,35);
            int nip_y = RandomGenConst.GetRandInt(15,25);
            // Each flag starts true and is cleared by items that replace or cover that feature.
            // The matching default is applied near the end only if its flag is still true.
            bool useDefaultEyes = true, useDefaultMouth = true, useDefaultNipples = true;
            bool useDefaultBikini = true, useDefaultArmBands = true, useDefaultLegBands = true;
            bool useDefaultHeadBand = true;
            // The skin tone is applied here with newColor as it stands now. When face codes 24 and
            // 28 later reassign newColor, the change reaches only stickers tinted with newColor
            // afterwards, not this call.
            if (body != null)
                BodyApplicators.ApplySkinTone(body, newColor);

            //head
            if (CustomFace.Length > 0)
            {
                // A custom face replaces the default eyes, mouth and head band.
                useDefaultEyes = false;
                useDefaultHeadBand = false;
                useDefaultMouth = false;
                // The preview for any custom face is the fixed sheet rectangle also used by face
                // code 39, not the custom image itself.
                if (returnSprite)
                    return GetSprite(new Rectangle(620, 303, 57, 42));
                useDefaultMouth = false;
                // A path containing images/ is used even when no such file exists on disk; any
                // other path needs an existing file.
                if(File.Exists(CustomFace) || CustomFace.Contains("images/"))
                {
                    // The whole 128 by 128 area of the image goes into slot 9 with no offset.
                    StickerSprite ss = BodyApplicators.StickFromFile(CustomFace, body, new Rectangle(0, 0, 128, 128), new Vector2(0,0), 9);
                    ss.m_spr.Depth += 0.02f;
                }
                else
                {
                    //The file doesn't exist, so we're going to use the default eyes and the default mouth.
                    useDefaultMouth = true; useDefaultEyes = true;
                }
            }
            else
            {
                // Face and hat codes are applied only when there is no custom face; with one set,
                // both codes are ignored.
                StickerSprite cur;
                // Every face case, the default included, adds at least one sticker to slot 9
                // before it breaks, and the depth line after the switch relies on that. In preview
                // mode each case returns before touching body.
                if (Face > 0)
                {
                    switch (Face)
                    {
                        case 1: //Boxy Glasses
                            if (returnSprite)
                                return GetSprite(new Rectangle(277, 104, 44, 14));
                            // Codes 1 to 6 build their sticker by hand from images/humanClean;
                            // later codes pass a rectangle, an offset and a slot to
                            // BodyApplicators.QuickStick.
                            cur = new StickerSprite(new AnimatedRenderSprite(TextureContainer.GetSprite("images/humanClean", new Rectangle(277, 104, 44, 14), new Vector2())), new Vector2(0, -8));
                            body.AddSticker(cur, 9);
                            // This depth bump is replaced after the switch, because this sticker
                            // is the last one added to slot 9.
                            cur.m_spr.Depth += 0.02f;
                            break;
                        case 2: //Aviator Glasses
                            if (returnSprite)
                                return GetSprite(new Rectangle(269, 160, 50, 17));
                            // Clears the default mouth but keeps the default eyes.
                            useDefaultMouth = false;
                            // Uses offset (0, 10). The safe-for-work look adds this same sticker
                            // again.
                            body.AddSticker(new StickerSprite(new AnimatedRenderSprite(TextureContainer.GetSprite("images/humanClean", new Rectangle(269, 160, 50, 17), new Vector2())), new Vector2(0, 10)), 9);
                            break;
                        case 3: //Single Eye Patch
                            if (returnSprite)
                                return GetSprite(new Rectangle(299, 139, 14, 14));
                            // Placed with the same random values that ApplyEyes later receives;
                            // for example, eye_x 12, eye_y 6 and eye_y_change 0 give an offset of
                            // (12, -6).
                            cur = new StickerSprite(new AnimatedRenderSprite(TextureContainer.GetSprite("images/humanClean", new Rectangle(299, 139, 14, 14), new Vector2())), new Vector2(eye_x, -eye_y + eye_y_change));
                            body.AddSticker(cur, 9);
                            break;
                        case 4: //3D Glasses
                            if (returnSprite)
                                return GetSprite(new Rectangle(337, 117, 44, 15));
                            // Same placement and depth handling as code 1.
                            cur = new StickerSprite(new AnimatedRenderSprite(TextureContainer.GetSprite("images/humanClean", new Rectangle(337, 117, 44, 15), new Vector2())), new Vector2(0, -8));
                            body.AddSticker(cur, 9);
                            cur.m_spr.Depth += 0.02f;
                            break;
                        case 5: //Mustache
                            if (returnSprite)
                                return GetSprite(new Rectangle(337, 138, 41, 20));
                            // Codes 5 and 6 both sit at offset (0, 10) and replace the default
                            // mouth.
                            body.AddSticker(new StickerSprite(new AnimatedRenderSprite(TextureContainer.GetSprite("images/humanClean", new Rectangle(337, 138, 41, 20), new Vector2())), new Vector2(0,10)), 9);
                            useDefaultMouth = false;
                            break;
                        case 6: //Beard
                            if (returnSprite)
                                return GetSprite(new Rectangle(339, 169, 36, 15));
                            body.AddSticker(new StickerSprite(new AnimatedRenderSprite(TextureContainer.GetSprite("images/humanClean", new Rectangle(339, 169, 36, 15), new Vector2())), new Vector2(0, 10)), 9);
                            useDefaultMouth = false;
                            break;
                        //hats
                        case 7: //Tophat
                            if (returnSprite)
                                return GetSprite(new Rectangle(301, 198, 24, 43));
                            // QuickStick returns the sticker it created, which several cases use
                            // to change its depth or color.
                            BodyApplicators.QuickStick(body, new Rectangle(301, 198, 24, 43), new Vector2(10, 0), 9);
                            break;
                        case 8: //Bandana
                            if (returnSprite)
                                return GetSprite(new Rectangle(277, 316, 53, 39));
                            // Replaces the default mouth, like the other items placed near offset
                            // (0, 10).
                            BodyApplicators.QuickStick(body, new Rectangle(277, 316, 53, 39), new Vector2(0, 10), 9);
                            useDefaultMouth = false;
                            break;
                        case 9: //Hair band
                            if (returnSprite)
                                return GetSprite(new Rectangle(364, 306, 21, 17));
                            // Codes 9 and 10 both sit at offset (0, 26) and leave every default
                            // feature on.
                            BodyApplicators.QuickStick(body, new Rectangle(364, 306, 21, 17), new Vector2(0, 26), 9);
                            break;
                        case 10: //Keffiyeh Band
                            if (returnSprite)
                                return GetSprite(new Rectangle(366, 348, 18, 18));
                            BodyApplicators.QuickStick(body, new Rectangle(366, 348, 18, 18), new Vector2(0, 26), 9);
                            break;
                        case 11: //Double Bandana
                            if (returnSprite)
                                return GetSprite(new Rectangle(354, 385, 53, 32));
                            useDefaultEyes = false;
                            // Codes 11 and 12 sit at (0, -10) and replace the default eyes. Their
                            // +0.1 depth is replaced after the switch, since each adds only one
                            // sticker.
                            BodyApplicators.QuickStick(body, new Rectangle(354, 385, 53, 32), new Vector2(0, -10), 9).m_spr.Depth += 0.1f;
                            break;
                        case 12: //Thick Headband
                            if (returnSprite)
                                return GetSprite(new Rectangle(357, 427, 50, 27));
                            // Code 12 has the same rectangle, offset and flags as the default
                            // case.
                            useDefaultEyes = false;
                            BodyApplicators.QuickStick(body, new Rectangle(357, 427, 50, 27), new Vector2(0, -10), 9).m_spr.Depth += 0.1f;
                            break;
                        case 13: //Head scarf
                            if (returnSprite)
                                return GetSprite(new Rectangle(359, 463, 43, 31));
                            useDefaultMouth = false;
                            BodyApplicators.QuickStick(body, new Rectangle(359, 463, 43, 31), new Vector2(0, 15), 9);
                            break;
                        case 14: //Robin Hood Hat
                            if (returnSprite)
                                return GetSprite(new Rectangle(357, 501, 49, 38));
                            BodyApplicators.QuickStick(body, new Rectangle(357, 501, 49, 38), new Vector2(0, 20), 9);
                            break;
                        case 15: //Antlers
                            if (returnSprite)
                                return GetSprite(new Rectangle(352, 544, 59, 66));
                            // Sets depth just above the slot 9 base sprite, but the line after the
                            // switch then sets it to base plus 0.1 anyway.
                            BodyApplicators.QuickStick(body, new Rectangle(352, 544, 59, 66), new Vector2(0, 30), 9).m_spr.Depth = body.sprites[9].Depth + 0.0001f;
                            break;
                        case 16: //Bucket Hat
                            if (returnSprite)
                                return GetSprite(new Rectangle(425, 309, 41, 21));
                            BodyApplicators.QuickStick(body, new Rectangle(425, 309, 41, 21), new Vector2(0, 23), 9);
                            break;
                        case 17: //Cowboy Hat
                            if (returnSprite)
                                return GetSprite(new Rectangle(437, 350, 23, 15));
                            BodyApplicators.QuickStick(body, new Rectangle(437, 350, 23, 15), new Vector2(0, 23), 9);
                            break;
                        case 18: //Viking Hat
                            if (returnSprite)
                                return GetSprite(new Rectangle(420, 378, 68, 53));
                            BodyApplicators.QuickStick(body, new Rectangle(420, 378, 68, 53), new Vector2(0, 20), 9);
                            break;
                        case 19: //Fedora
                            if (returnSprite)
                                return GetSprite(new Rectangle(431, 441, 40, 14));
                            // A negative y offset, like codes 11 and 12; its depth bump is
                            // likewise replaced after the switch.
                            BodyApplicators.QuickStick(body, new Rectangle(431, 441, 40, 14), new Vector2(0, -12), 9).m_spr.Depth += 0.1f;
                            break;
                        case 20: //Top Hat
                            if (returnSprite)
                                return GetSprite(new Rectangle(428, 465, 44, 55));
                            BodyApplicators.QuickStick(body, new Rectangle(428, 465, 44, 55), new Vector2(0, 25), 9);
                            break;
                        case 21: //Sunglasses
                            if (returnSprite)
                                return GetSprite(new Rectangle(432, 530, 26, 27));
                            useDefaultMouth = false;
                            BodyApplicators.QuickStick(body, new Rectangle(432, 530, 26, 27), new Vector2(0, 10), 9);
                            break;
                        case 22: //Monocle
                            if (returnSprite)
                                return GetSprite(new Rectangle(423, 569, 29, 20));
                            useDefaultMouth = false;
                            BodyApplicators.QuickStick(body, new Rectangle(423, 569, 29, 20), new Vector2(0, 10), 9);
                            break;
                        //Lenses of pwnage
                        case 23:
                            if (returnSprite)
                                return GetSprite(new Rectangle(209, 407, 50, 44));
                            // An empty Vector2 means no offset. Codes 23 and 24 turn off both the
                            // default eyes and the default mouth.
                            BodyApplicators.QuickStick(body, new Rectangle(209, 407, 50, 44), new Vector2(), 9);
                            useDefaultMouth = false;
                            useDefaultEyes = false;
                            break;
                        //A bit different
                        case 24:
                            if (returnSprite)
                                return GetSprite(new Rectangle(208, 502, 55, 53));
                            BodyApplicators.QuickStick(body, new Rectangle(208, 502, 55, 53), new Vector2(), 9);
                            useDefaultEyes = false;
                            useDefaultMouth = false;
                            // Reassigns newColor after ApplySkinTone has already run, so this
                            // changes only later stickers tinted with newColor, such as hat codes
                            // 10 and 23 or body code 15.
                            newColor = Color.White;
                            break;
                        //Colored Bandana
                        case 25:
                            if (returnSprite)
                                return GetSprite(new Rectangle(143, 405, 58, 47));
                            StickerSprite stck = BodyApplicators.QuickStick(body, new Rectangle(143, 405, 58, 47), new Vector2(2, 26), 9);
                            // Tinted with c rather than with the skin color.
                            stck.m_spr.Color = c;
                            useDefaultMouth = false;
                            break;
                        case 26: //Robber Mask
                            if (returnSprite)
                                return GetSprite(new Rectangle(131, 460, 58, 26));
                            BodyApplicators.QuickStick(body, new Rectangle(131, 460, 58, 26), new Vector2(0, -6), 9);
                            break;
                            //Bull head
                        case 27:
                            if (returnSprite)
                                return GetSprite(new Rectangle(144, 493, 43, 16));
                            BodyApplicators.QuickStick(body, new Rectangle(144, 493, 43, 16), new Vector2(0, 0), 9);
                            break;
                        case 28: //Clown
                            if (returnSprite)
                                return GetSprite(new Rectangle(152, 513, 35, 26));
                            BodyApplicators.QuickStick(body, new Rectangle(152, 513, 35, 26), new Vector2(0, 10), 9);
                            useDefaultMouth = false;
                            // Like code 24, this reassignment does not reach the skin tone already
                            // applied; it only changes what later stickers tinted with newColor
                            // receive.
                            newColor = new Color(254, 117, 117);
                            break;
                        case 29: //Deadmou5
                            if (returnSprite)
                                return GetSprite(new Rectangle(144, 546, 48, 22));
                            // Same offset as code 26, with a +0.1 depth that the line after the
                            // switch replaces.
                            BodyApplicators.QuickStick(body, new Rectangle(144, 546, 48, 22), new Vector2(0, -6), 9).m_spr.Depth += 0.1f;
                            break;
                        case 30: //Wile E.
                            if (returnSprite)
                                return GetSprite(new Rectangle(148, 575, 42, 18));
                            useDefaultEyes = false;
                            // Turns off the default eyes but keeps the default mouth.
                            BodyApplicators.QuickStick(body, new Rectangle(148, 575, 42, 18), new Vector2(0, -8), 9);
                            break;
                        case 31: //Penguin Mask
                            if (returnSprite)
                                return GetSprite(new Rectangle(57, 419, 39, 23));
                            BodyApplicators.QuickStick(body, new Rectangle(57, 419, 39, 23), new Vector2(0, 20), 9);
                            useDefaultMouth = false;
                            break;
                        case 32: //Chicken
                            if (returnSprite)
                                return GetSprite(new Rectangle(76, 452, 48, 32));
                            BodyApplicators.QuickStick(body, new Rectangle(76, 452, 48, 32), new Vector2(0, 16), 9);
                            useDefaultMouth = false;
                            break;
                        case 33: //Blob
                            if (returnSprite)
                                return GetSprite(new Rectangle(10, 455, 52, 28));
                            BodyApplicators.QuickStick(body, new Rectangle(10, 455, 52, 28), new Vector2(0, -10), 9);
                            useDefaultEyes = false;
                            break;
                        case 34: //Beak
                            if (returnSprite)
                                return GetSprite(new Rectangle(15, 502, 37, 25));
                            BodyApplicators.QuickStick(body, new Rectangle(15, 502, 37, 25), new Vector2(0, 20), 9);
                            useDefaultMouth = false;
                            break;
                        case 35: //Googly Goo
                            if (returnSprite)
                                return GetSprite(new Rectangle(6, 580, 67, 40));
                            useDefaultMouth = false;
                            // Adds two stickers: the first is tinted with the current skin color,
                            // and the second is the one shown in the preview. Only the second is
                            // last in slot 9, so only its depth is overwritten after the switch.
                            BodyApplicators.QuickStick(body, new Rectangle(11, 548, 56, 24), new Vector2(0, -30), 9).m_spr.Color = newColor;
                            BodyApplicators.QuickStick(body, new Rectangle(6, 580, 67, 40), new Vector2(0, 10), 9);
                            break;
                        //Head bands!
                        case 36: //Blue head band
                            if (returnSprite)
                                return GetSprite(new Rectangle(413, 236, 55, 23));
                            BodyApplicators.QuickStick(body, new Rectangle(413, 236, 55, 23), new Vector2(0, -10), 9);
                            // Codes 36 to 38 replace the default head band and eyes, and code 38
                            // also replaces the mouth.
                            useDefaultHeadBand = false;
                            useDefaultEyes = false;
                            break;
                        case 37: //Colored head band
                            if (returnSprite)
                                return GetSprite(new Rectangle(413, 266, 55, 23));
                            // The colored version of code 36, tinted with c.
                            BodyApplicators.QuickStick(body, new Rectangle(413, 266, 55, 23), new Vector2(0, -10), 9).m_spr.Color = c;
                            useDefaultHeadBand = false;
                            useDefaultEyes = false;
                            break;
                        case 38: //Check this out
                            if (returnSprite)
                                return GetSprite(new Rectangle(484, 232, 58, 70));
                            // At 70 pixels tall, this is the tallest face rectangle.
                            BodyApplicators.QuickStick(body, new Rectangle(484, 232, 58, 70), new Vector2(0, -8), 9);
                            useDefaultHeadBand = false;
                            useDefaultEyes = false;
                            useDefaultMouth = false;
                            break;
                        case 39: //untitled face
                            if (returnSprite)
                                return GetSprite(new Rectangle(620, 303, 57, 42));
                            useDefaultMouth = false;
                            cur = BodyApplicators.QuickStick(body, new Rectangle(620, 303, 57, 42), new Vector2(0, 22), 9);
                            // Tinted with c. A custom face's preview also uses this rectangle.
                            cur.m_spr.Depth += 0.001f;
                            cur.m_spr.Color = c;
                            break;
                        case 40: //duck face
                            if (returnSprite)
                                return GetSprite(new Rectangle(561, 442, 35, 30));
                            useDefaultEyes = false;
                            cur = BodyApplicators.QuickStick(body, new Rectangle(561, 442, 35, 30), new Vector2(), 9);
                            cur.m_spr.Depth += 0.001f;
                            break;
                        case 41: //sideshow bob eye
                            if (returnSprite)
                                return GetSprite(new Rectangle(618, 513, 26, 13));
                            useDefaultMouth = false;
                            cur = BodyApplicators.QuickStick(body, new Rectangle(618, 513, 26, 13), new Vector2(0,6), 9);
                            cur.m_spr.Depth += 0.001f;
                            break;
                        case 42: //rad attack
                            if (returnSprite)
                                return GetSprite(new Rectangle(570, 616, 21, 14));
                            useDefaultMouth = false;
                            cur = BodyApplicators.QuickStick(body, new Rectangle(570, 616, 21, 14), new Vector2(0, 6), 9);
                            cur.m_spr.Depth += 0.001f;
                            break;
                        case 43: //sideshow bob
                            if (returnSprite)
                                return GetSprite(new Rectangle(561, 642, 47, 22));
                            useDefaultMouth = false;
                            cur = BodyApplicators.QuickStick(body, new Rectangle(561, 642, 47, 22), new Vector2(0, 6), 9);
                            cur.m_spr.Depth += 0.001f;
                            break;
                        case 44: //omega face
                            if (returnSprite)
                                return GetSprite(new Rectangle(627, 617, 61, 40));
                            cur = BodyApplicators.QuickStick(body, new Rectangle(627, 617, 61, 40), new Vector2(0, 6), 9);
                            cur.m_spr.Depth += 0.001f;
                            break;
                        case 45: //angry attack
                            if (returnSprite)
                                return GetSprite(new Rectangle(702, 599, 29, 44));
                            cur = BodyApplicators.QuickStick(body, new Rectangle(702, 599, 29, 44), new Vector2(0, 16), 9);
                            cur.m_spr.Depth += 0.001f;
                            break;
                        case 46: //angry mouth
                            if (returnSprite)
                                return GetSprite(new Rectangle(692, 659, 50, 24));
                            useDefaultMouth = false;
                            // Offset 20 to the side, unlike the centered items around it.
                            cur = BodyApplicators.QuickStick(body, new Rectangle(692, 659, 50, 24), new Vector2(20, 16), 9);
                            cur.m_spr.Depth += 0.001f;
                            break;
                        case 47: //goopstick ucker
                            if (returnSprite)
                                return GetSprite(new Rectangle(571, 715, 34, 12));
                            useDefaultMouth = false;
                            cur = BodyApplicators.QuickStick(body, new Rectangle(571, 715, 34, 12), new Vector2(0, 10), 9);
                            cur.m_spr.Depth += 0.001f;
                            break;
                        case 48: //OMGWTF?!?!??!|!?!?>!|1
                            if (returnSprite)
                                return GetSprite(new Rectangle(639, 712, 37, 40));
                            useDefaultEyes = false;
                            useDefaultMouth = false;
                            cur = BodyApplicators.QuickStick(body, new Rectangle(639, 712, 37, 40), new Vector2(0, 9), 9);
                            cur.m_spr.Depth += 0.001f;
                            break;
                        case 49: //Nearly the End
                            if (returnSprite)
                                return GetSprite(new Rectangle(694, 696, 36, 54));
                            useDefaultEyes = false;
                            useDefaultMouth = false;
                            cur = BodyApplicators.QuickStick(body, new Rectangle(694, 696, 36, 54), new Vector2(0,12), 9);
                            cur.m_spr.Depth += 0.001f;
                            break;
                        case 50: //DANGAAARRRR
                            if (returnSprite)
                                return GetSprite(new Rectangle(558, 774, 61, 40));
                            cur = BodyApplicators.QuickStick(body, new Rectangle(558, 774, 61, 40), new Vector2(0, 25), 9);
                            cur.m_spr.Depth += 0.001f;
                            break;
                        case 51: //wat
                            if (returnSprite)
                                return GetSprite(new Rectangle(634, 767, 40, 43));
                            useDefaultEyes = false;
                            useDefaultMouth = false;
                            cur = BodyApplicators.QuickStick(body, new Rectangle(634, 767, 40, 43), new Vector2(0, 8), 9);
                            cur.m_spr.Depth += 0.001f;
                            break;
                        case 52: //wut
                            if (returnSprite)
                                return GetSprite(new Rectangle(692, 765, 38, 47));
                            useDefaultEyes = false;
                            useDefaultMouth = false;
                            cur = BodyApplicators.QuickStick(body, new Rectangle(692, 765, 38, 47), new Vector2(0, 9), 9);
                            cur.m_spr.Depth += 0.001f;
                            break;
                        case 53: //raghead. okay, not quite.
                            if (returnSprite)
                                return GetSprite(new Rectangle(577, 827, 40, 46));
                            useDefaultEyes = false;
                            useDefaultMouth = false;
                            cur = BodyApplicators.QuickStick(body, new Rectangle(577, 827, 40, 46), new Vector2(0, 8), 9);
                            cur.m_spr.Depth += 0.001f;
                            break;
                        case 54: //Raghead
                            if (returnSprite)
                                return GetSprite(new Rectangle(638, 823, 61, 37));
                            useDefaultMouth = false;
                            // Tinted with newColor, which at this point is SkinTone or the
                            // caller's color.
                            cur = BodyApplicators.QuickStick(body, new Rectangle(638, 823, 61, 37), new Vector2(-4, 26), 9);
                            cur.m_spr.Depth += 0.001f;
                            cur.m_spr.Color = newColor;
                            break;
                        case 55: //wat2
                            if (returnSprite)
                                return GetSprite(new Rectangle(580, 883, 42, 45));
                            useDefaultEyes = false;
                            useDefaultMouth = false;
                            cur = BodyApplicators.QuickStick(body, new Rectangle(580, 883, 42, 45), new Vector2(0, 6), 9);
                            cur.m_spr.Depth += 0.001f;
                            break;
                        case 56: //wut2
                            if (returnSprite)
                                return GetSprite(new Rectangle(637, 867, 42, 44));
                            useDefaultEyes = false;
                            useDefaultMouth = false;
                            cur = BodyApplicators.QuickStick(body, new Rectangle(637, 867, 42, 44), new Vector2(0, 6), 9);
                            cur.m_spr.Depth += 0.001f;
                            break;
                        case 57:
                            if (returnSprite)
                                return GetSprite(new Rectangle(719, 944, 15, 24));
                            // Code 57 sticks at no offset and leaves all default features on.
                            cur = BodyApplicators.QuickStick(body, new Rectangle(719, 944, 15,24), new Vector2(), 9);
                            cur.m_spr.Depth += 0.001f;
                            break;
                        case 58: //muppet face
                            if (returnSprite)
                                return GetSprite(new Rectangle(734, 985, 28, 27));
                            useDefaultMouth = false;
                            cur = BodyApplicators.QuickStick(body, new Rectangle(734, 985, 28, 27), new Vector2(0, 20), 9);
                            cur.m_spr.Depth += 0.001f;
                            break;
                        case 59: //umad?
                            if (returnSprite)
                                return GetSprite(new Rectangle(769, 985, 66, 27));
                            useDefaultEyes = false;
                            cur = BodyApplicators.QuickStick(body, new Rectangle(769, 985, 66, 27), new Vector2(0,-6), 9);
                            cur.m_spr.Depth += 0.001f;
                            break;
                        // Any face code outside 1 to 59 lands here.
                        default:
                            if (returnSprite)
                                return GetSprite(new Rectangle(357, 427, 50, 27));
                            useDefaultEyes = false;
                            BodyApplicators.QuickStick(body, new Rectangle(357, 427, 50, 27), new Vector2(0, -10), 9).m_spr.Depth += 0.1f;
                            break;
                    }
                    // After any face case, the last sticker in slot 9 gets the slot 9 base
                    // sprite's depth plus 0.1, replacing whatever depth the case set on it.
                    // Earlier stickers from the same case keep their own depth. For example, a
                    // base of 0.5 gives 0.6.
                    body.Stickers[9].Last().m_spr.Depth = body.sprites[9].Depth + 0.1f;
                }
                // Hats are added on top of any face item; both codes can be set at once.
                if (Hat > 0)
                {
                    switch (Hat)
                    {
                        case 1: //Chef hat
                            if (returnSprite)
                                return GetSprite(new Rectangle(272, 250, 65, 60));
                            // Among hat codes 1 to 13, only code 5 clears a default flag.
                            BodyApplicators.QuickStick(body, new Rectangle(272, 250, 65, 60), new Vector2(0, -10), 9);
                            break;
                        case 2: //Army Beret
                            if (returnSprite)
                                return GetSprite(new Rectangle(275, 363, 59, 25));
                            BodyApplicators.QuickStick(body, new Rectangle(275, 363, 59, 25), new Vector2(0, -30), 9);
                            break;
                        case 3: //Rasta beenie
                            if (returnSprite)
                                return GetSprite(new Rectangle(268, 395, 81, 76));
                            // This +0.1 bump, like every per-case depth change below, is replaced
                            // after the switch.
                            BodyApplicators.QuickStick(body, new Rectangle(268, 395, 81, 76), new Vector2(), 9).m_spr.Depth += 0.1f;
                            break;
                        case 4: //Napoleaon Hat
                            if (returnSprite)
                                return GetSprite(new Rectangle(269, 473, 78, 64));
                            // Codes 4, 5, 6, 7 and 12 set depth just above the slot 9 base sprite.
                            BodyApplicators.QuickStick(body, new Rectangle(269, 473, 78, 64), new Vector2(-2, -30), 9).m_spr.Depth = body.sprites[9].Depth + 0.0001f;
                            break;
                        case 5: //King Crown
                            if (returnSprite)
                                return GetSprite(new Rectangle(278, 542, 58, 52));
                            BodyApplicators.QuickStick(body, new Rectangle(278, 542, 58, 52), new Vector2(0, -15), 9).m_spr.Depth = body.sprites[9].Depth + 0.0001f;
                            // Code 5 is the only hat that turns off the default eyes.
                            useDefaultEyes = false;
                            break;
                        case 6: //Analog Headphones
                            if (returnSprite)
                                return GetSprite(new Rectangle(278, 598, 52, 29));
                            BodyApplicators.QuickStick(body, new Rectangle(278, 598, 52, 29), new Vector2(0, -26), 9).m_spr.Depth = body.sprites[9].Depth + 0.0001f;
                            break;
                        case 7: //Headphones
                            if (returnSprite)
                                return GetSprite(new Rectangle(197, 458, 65, 36));
                            BodyApplicators.QuickStick(body, new Rectangle(197, 458, 65, 36), new Vector2(-8,-30), 9).m_spr.Depth = body.sprites[9].Depth + 0.0001f;
                            break;
                        case 8: //Santa hat
                            if (returnSprite)
                                return GetSprite(new Rectangle(201, 567, 64, 47));
                            BodyApplicators.QuickStick(body, new Rectangle(201, 567, 64, 47), new Vector2(0, -14), 9);
                            break;
                        case 9: //Cap
                            if (returnSprite)
                                return GetSprite(new Rectangle(99, 418, 35, 27));
                            // Codes 9 and 13 share offset (15, -20) and a +0.1 depth bump.
                            BodyApplicators.QuickStick(body, new Rectangle(99, 418, 35, 27), new Vector2(15,-20), 9).m_spr.Depth += 0.1f;
                            break;
                        case 10: //Paper Crown
                            if (returnSprite)
                                return GetSprite(new Rectangle(69, 492, 68, 28));
                            // Tinted with newColor, so face codes 24 and 28 change its color to
                            // their own fixed color.
                            BodyApplicators.QuickStick(body, new Rectangle(69, 492, 68, 28), new Vector2(), 9).m_spr.Color = newColor;
                            break;
                        case 11: //Safetycap
                            if (returnSprite)
                                return GetSprite(new Rectangle(105, 521, 31, 39));
                            BodyApplicators.QuickStick(body, new Rectangle(105, 521, 31, 39), new Vector2(0, -46), 9);
                            break;
                        case 12: //Mario hat
                            if (returnSprite)
                                return GetSprite(new Rectangle(76, 564, 63, 39));
                            BodyApplicators.QuickStick(body, new Rectangle(76, 564, 63, 39), new Vector2(0, -28), 9).m_spr.Depth = body.sprites[9].Depth + 0.0001f;
                            break;
                        case 13: //Banana cap
                            if (returnSprite)
                                return GetSprite(new Rectangle(16, 417, 34, 27));
                            BodyApplicators.QuickStick(body, new Rectangle(16, 417, 34, 27), new Vector2(15, -20), 9).m_spr.Depth += 0.1f;
                            break;
                        case 14: //Viking Helmet
                            if (returnSprite)
                                return GetSprite(new Rectangle(544, 224, 71, 75));
                            // Codes 14 to 16, 18, 19, 26 to 29 and 33 to 39 replace the default
                            // head band.
                            useDefaultHeadBand = false;
                            BodyApplicators.QuickStick(body, new Rectangle(544, 224, 71, 75), new Vector2(0, -40), 9).m_spr.Depth += 0.001f;
                            break;
                        case 15: //American Football Helmet
                            if (returnSprite)
                                return GetSprite(new Rectangle(620, 227, 67, 72));
                            useDefaultHeadBand = false;
                            BodyApplicators.QuickStick(body, new Rectangle(620, 227, 67, 72), new Vector2(0, -38), 9).m_spr.Depth += 0.001f;
                            break;
                        case 16: //Colored American Football Helmet
                            if (returnSprite)
                                return GetSprite(new Rectangle(687, 240, 50, 53));
                            useDefaultHeadBand = false;
                            cur = BodyApplicators.QuickStick(body, new Rectangle(687, 240, 50, 53), new Vector2(0, -38), 9);
                            cur.m_spr.Depth += 0.001f;
                            // Colored hat variants take c; the plain ones keep the sheet colors.
                            cur.m_spr.Color = c;
                            break;
                        case 17: //Tin foil hat
                            if (returnSprite)
                                return GetSprite(new Rectangle(488, 310, 79, 60));
                            BodyApplicators.QuickStick(body, new Rectangle(488, 310, 79, 60), new Vector2(0, -38), 9);
                            break;
                        case 18: //Colored KKK Hat
                            if (returnSprite)
                                return GetSprite(new Rectangle(568, 304, 51, 63));
                            useDefaultHeadBand = false;
                            // At -52, this is the most negative y offset among hats.
                            cur = BodyApplicators.QuickStick(body, new Rectangle(568, 304, 51, 63), new Vector2(0, -52), 9);
                            cur.m_spr.Depth += 0.001f;
                            cur.m_spr.Color = c;
                            break;
                        case 19: //Red KKK hat
                            if (returnSprite)
                                return GetSprite(new Rectangle(497, 441, 54, 61));
                            useDefaultHeadBand = false;
                            BodyApplicators.QuickStick(body, new Rectangle(497, 441, 54, 61), new Vector2(0, -38), 9);
                            break;
                        case 20: //Ape Mask
                            if (returnSprite)
                                return GetSprite(new Rectangle(563, 477, 28, 31));
                            BodyApplicators.QuickStick(body, new Rectangle(563, 477, 28, 31), new Vector2(0, -38), 9);
                            break;
                        case 21: //Flat red hat
                            if (returnSprite)
                                return GetSprite(new Rectangle(601, 442, 42, 23));
                            BodyApplicators.QuickStick(body, new Rectangle(601, 442, 42, 23), new Vector2(0, -38), 9);
                            break;
                        case 22: //Zorro mask
                            if (returnSprite)
                                return GetSprite(new Rectangle(496, 506, 58, 56));
                            BodyApplicators.QuickStick(body, new Rectangle(496, 506, 58, 56), new Vector2(0, -28), 9);
                            break;
                        case 23: //Colored Zorro mask
                            if (returnSprite)
                                return GetSprite(new Rectangle(561, 529, 83, 46));
                            StickerSprite stick = BodyApplicators.QuickStick(body, new Rectangle(561, 529, 83, 46), new Vector2(0,-28), 9);
                            // Tinted with newColor rather than with c.
                            stick.m_spr.Color = newColor;
                            break;
                        case 24: //Supervillan mask
                            if (returnSprite)
                                return GetSprite(new Rectangle(547, 577, 63, 36));
                            BodyApplicators.QuickStick(body, new Rectangle(547, 577, 63, 36), new Vector2(0, -28), 9);
                            break;
                        case 25: //Sombrero
                            if (returnSprite)
                                return GetSprite(new Rectangle(639, 583, 34, 21));
                            BodyApplicators.QuickStick(body, new Rectangle(639, 583, 34, 21), new Vector2(0, -28), 9);
                            break;
                        case 26: //First Black Hat
                            if (returnSprite)
                                return GetSprite(new Rectangle(693, 566, 45, 33));
                            useDefaultHeadBand = false;
                            BodyApplicators.QuickStick(body, new Rectangle(693, 566, 45, 33), new Vector2(0, -20), 9);
                            break;
                        case 27: //Third Black Hat
                            if (returnSprite)
                                return GetSprite(new Rectangle(555, 677, 64, 38));
                            useDefaultHeadBand = false;
                            BodyApplicators.QuickStick(body, new Rectangle(555, 677, 64, 38), new Vector2(0, -20), 9);
                            break;
                        case 28: //Second black hat
                            if (returnSprite)
                                return GetSprite(new Rectangle(628, 664, 55, 38));
                            useDefaultHeadBand = false;
                            BodyApplicators.QuickStick(body, new Rectangle(628, 664, 55, 38), new Vector2(0, -20), 9);
                            break;
                        case 29: //First white Hat
                            if (returnSprite)
                                return GetSprite(new Rectangle(559, 732, 59, 33));
                            useDefaultHeadBand = false;
                            BodyApplicators.QuickStick(body, new Rectangle(559, 732, 59, 33), new Vector2(0, -24), 9);
                            break;
                        case 30: //Blue bucket hat
                            if (returnSprite)
                                return GetSprite(new Rectangle(600, 473, 60, 39));
                            BodyApplicators.QuickStick(body, new Rectangle(600, 473, 60, 39), new Vector2(0, -24), 9);
                            break;
                        case 31: //ski goggles
                            if (returnSprite)
                                return GetSprite(new Rectangle(632, 988, 57, 30));
                            BodyApplicators.QuickStick(body, new Rectangle(632, 988, 57, 30), new Vector2(0, -24), 9);
                            break;
                        case 32: //baseball hat
                            if (returnSprite)
                                return GetSprite(new Rectangle(568, 942, 57, 35));
                            BodyApplicators.QuickStick(body, new Rectangle(568, 942, 57, 35), new Vector2(0, -24), 9);
                            break;
                        case 33: //airforce hat
                            if (returnSprite)
                                return GetSprite(new Rectangle(701, 900, 28, 38));
                            useDefaultHeadBand = false;
                            BodyApplicators.QuickStick(body, new Rectangle(701, 900, 28, 38), new Vector2(0, -28), 9);
                            break;
                        case 34: //fiddler cap
                            if (returnSprite)
                                return GetSprite(new Rectangle(565, 980, 63, 30));
                            useDefaultHeadBand = false;
                            BodyApplicators.QuickStick(body, new Rectangle(565, 980, 63, 30), new Vector2(0, -28), 9);
                            break;
                        case 35: //turban
                            if (returnSprite)
                                return GetSprite(new Rectangle(696, 991, 25, 26));
                            useDefaultHeadBand = false;
                            // Shifted 12 to the side, as code 7 is shifted by 8.
                            BodyApplicators.QuickStick(body, new Rectangle(696, 991, 25, 26), new Vector2(-12, -28), 9);
                            break;
                        case 36: //riding cap
                            if (returnSprite)
                                return GetSprite(new Rectangle(629, 938, 87, 44));
                            useDefaultHeadBand = false;
                            BodyApplicators.QuickStick(body, new Rectangle(629, 938, 87, 44), new Vector2(0, -28), 9);
                            break;
                        case 37: //surgeons mask
                            if (returnSprite)
                                return GetSprite(new Rectangle(631, 913, 64, 22));
                            useDefaultHeadBand = false;
                            BodyApplicators.QuickStick(body, new Rectangle(631, 913, 64, 22), new Vector2(0, -24), 9);
                            break;
                        case 38: //police hat
                            if (returnSprite)
                                return GetSprite(new Rectangle(846, 907, 56, 30));
                            useDefaultHeadBand = false;
                            BodyApplicators.QuickStick(body, new Rectangle(846, 907, 56, 30), new Vector2(0, -24), 9);
                            break;
                        case 39: //russian hat
                            if (returnSprite)
                                return GetSprite(new Rectangle(736, 894, 98, 82));
                            useDefaultHeadBand = false;
                            // At 98 by 82, this is the largest hat rectangle.
                            BodyApplicators.QuickStick(body, new Rectangle(736, 894, 98, 82), new Vector2(0,-22), 9);
                            break;
                        case 40: //sailor hat
                            if (returnSprite)
                                return GetSprite(new Rectangle(817, 843, 68, 55));
                            BodyApplicators.QuickStick(body, new Rectangle(817, 843, 68, 55), new Vector2(0,-28), 9);
                            break;
                    }
                    // The last sticker in slot 9, which is the hat for codes 1 to 40, gets the
                    // base depth plus 0.13. That is 0.03 above the base plus 0.1 given to the face
                    // item, and it replaces any per-case depth.
                    body.Stickers[9].Last().m_spr.Depth = body.sprites[9].Depth + 0.13f;
                }
            }
            // A custom body takes precedence over the body code. It clears no default flag, so the
            // flags stay as the face and hat codes left them.
            if (CustomBody.Length > 0)
            {
                // The preview is a fixed 100 by 100 sheet rectangle, not the custom image.
                if (returnSprite)
                    return GetSprite(new Rectangle(0, 0, 100, 100));
                // Uses the same existence rule as the custom face: a path containing images/ is
                // used without checking the disk.
                if (File.Exists(CustomBody) || CustomBody.Contains("images/"))
                {
                    // Cuts ten regions from the custom image into slots 0, 1, 3, 2, 4, 5, 7, 6, 8
                    // and 10, and raises each sticker's depth by 0.02. Slots 3 and 4 share the
                    // region at (120, 268). The safe-for-work suit uses the same layout.
                    StickerSprite ss = BodyApplicators.StickFromFile(CustomBody, body, new Rectangle(119, 0, 148, 166), new Vector2(0, 4), 0);
                    ss.m_spr.Depth += 0.02f;
                    ss = BodyApplicators.StickFromFile(CustomBody, body, new Rectangle(120, 166, 77, 102), new Vector2(3, 0), 1);
                    ss.m_spr.Depth += 0.02f;
                    ss = BodyApplicators.StickFromFile(CustomBody, body, new Rectangle(120, 268, 77, 92), new Vector2(3, 2), 3);
                    ss.m_spr.Depth += 0.02f;
                    ss = BodyApplicators.StickFromFile(CustomBody, body, new Rectangle(197, 166, 77, 102), new Vector2(-3, 0), 2);
                    ss.m_spr.Depth += 0.02f;
                    ss = BodyApplicators.StickFromFile(CustomBody, body, new Rectangle(120, 268, 77, 92), new Vector2(3, 2), 4);
                    ss.m_spr.Depth += 0.02f;
                    ss = BodyApplicators.StickFromFile(CustomBody, body, new Rectangle(0, 0, 119, 57), new Vector2(0, 0), 5);
                    ss.m_spr.Depth += 0.02f;
                    ss = BodyApplicators.StickFromFile(CustomBody, body, new Rectangle(0, 57, 119, 55), new Vector2(-4, 0), 7);
                    ss.m_spr.Depth += 0.02f;
                    ss = BodyApplicators.StickFromFile(CustomBody, body, new Rectangle(0, 112, 119, 57), new Vector2(0, 0), 6);
                    ss.m_spr.Depth += 0.02f;
                    ss = BodyApplicators.StickFromFile(CustomBody, body, new Rectangle(0, 169, 119, 55), new Vector2(4, 0), 8);
                    ss.m_spr.Depth += 0.02f;
                    ss = BodyApplicators.StickFromFile(CustomBody, body, new Rectangle(14, 237, 80, 89), new Vector2(0, 6), 10);
                    ss.m_spr.Depth += 0.02f;
                }
            }
            else if (Body > 0)
            {
                switch (Body)
                {
                    // Body items go into slot 0 unless a case says otherwise; some codes also use
                    // slot 10, slots 3 and 4, or slot 6.
                    case 1: //Pac-hat
                        if (returnSprite)
                            return GetSprite(new Rectangle(281, 67, 29, 18));
                        body.AddSticker(new StickerSprite(new AnimatedRenderSprite(TextureContainer.GetSprite("images/humanClean", new Rectangle(281, 67, 29, 18), new Vector2())), new Vector2(0, -30)), 0);
                        break;
                    case 2: //chest
                        if (returnSprite)
                            return GetSprite(new Rectangle(959, 115, 14, 9));
                        // Built by hand so a fixed color can be set on it before it is wrapped in
                        // a sticker.
                        SpriteInstance btex = TextureContainer.GetSprite("images/humanClean", new Rectangle(959, 115, 14, 9), new Vector2());
                        btex.Color = new Color(227, 122, 101);
                        // Offset from the random chest values; for example, nip_x 30 and nip_y 20
                        // give (20, -25).
                        body.AddSticker(new StickerSprite(new AnimatedRenderSprite(btex), new Vector2(nip_x - 10, -nip_y - 5)), 0);
                        break;
                    case 3: //naked
                        if (returnSprite)
                            return GetSprite(new Rectangle(0, 0, 1, 1));
                        // Code 3 adds nothing and only turns off the default nipples; its preview
                        // is a 1 by 1 rectangle.
                        useDefaultNipples = false;
                        break;
                    case 4: //bikini bottom
                        if (returnSprite)
                            return GetSprite(new Rectangle(790, 226, 93, 107));
                        useDefaultBikini = false;
                        useDefaultNipples = false;
                        // Tinted with c. Its depth goes to ApplyBikiniBottom together with c and a
                        // second rectangle; codes 5 and 10 repeat this pairing.
                        StickerSprite stck = BodyApplicators.QuickStick(body, new Rectangle(790, 226, 93, 107), new Vector2(), 0);
                        stck.m_spr.Color = c;

                        BodyApplicators.ApplyBikiniBottom(body, new Rectangle(407, 21, 46, 40), stck.m_spr.Depth, c);
                        break;
                    //Bikini top
                    case 5:
                        if (returnSprite)
                            return GetSprite(new Rectangle(772, 347, 101, 28));
                        useDefaultBikini = false;
                        StickerSprite c2 = BodyApplicators.QuickStick(body, new Rectangle(772, 347, 101, 28), new Vector2(0, 34), 0);
                        c2.m_spr.Color = c;
                        BodyApplicators.ApplyBikiniBottom(body, new Rectangle(811, 385, 23, 43), c2.m_spr.Depth, c);
                        break;
                    case 6:
                        if (returnSprite)
                            return GetSprite(new Rectangle(754, 388, 41, 43));
                        useDefaultBikini = false;
                        // Codes 6, 16, 17, 18, 19 and 30 share one pattern. A strip at (903, 181)
                        // goes into slot 0, tinted with c and with FlatColor off. The item itself
                        // then goes into slot 10 at 0.01 above that strip's depth.
                        StickerSprite cS = BodyApplicators.QuickStick(body, new Rectangle(903, 181, 100, 25), new Vector2(0, 34), 0);
                        cS.m_spr.Color = c;
                        cS.m_spr.GetRenderSprite().FlatColor = false;
                        BodyApplicators.QuickStick(body, new Rectangle(754, 388, 41, 43), new Vector2(), 10).m_spr.Depth = cS.m_spr.Depth + 0.01f;
                        break;
                    case 7:
                        if (returnSprite)
                            return GetSprite(new Rectangle(808, 443, 48, 45));
                        BodyApplicators.QuickStick(body, new Rectangle(808, 443, 48, 45), new Vector2(0, -30), 0);
                        break;
                    case 8:
                        if (returnSprite)
                            return GetSprite(new Rectangle(867, 445, 31, 30));
                        // Depth set just above the slot 0 base sprite.
                        BodyApplicators.QuickStick(body, new Rectangle(867, 445, 31, 30), new Vector2(0, 15), 0).m_spr.Depth = body.sprites[0].Depth + 0.0001f;
                        break;
                    case 9:
                        if (returnSprite)
                            return GetSprite(new Rectangle(794, 498, 96, 65));
                        BodyApplicators.QuickStick(body, new Rectangle(794, 498, 96, 65), new Vector2(0,-10), 0);
                        break;
                    case 10:
                        if (returnSprite)
                            return GetSprite(new Rectangle(905, 221, 103, 35));
                        useDefaultBikini = false;
                        c2 = BodyApplicators.QuickStick(body, new Rectangle(905, 221, 103, 35), new Vector2(0, 34), 0);
                        c2.m_spr.Color = c;
                        BodyApplicators.ApplyBikiniBottom(body, new Rectangle(850, 385, 22, 42), c2.m_spr.Depth, c);                    
                        break;
                    case 11: 
                        if (returnSprite)
                            return GetSprite(new Rectangle(888, 260, 130, 127));
                        useDefaultBikini = false;
                        // Code 11 is tinted with c and turns off the default bikini but not the
                        // default nipples.
                        BodyApplicators.QuickStick(body, new Rectangle(888, 260, 130, 127), new Vector2(0, 10), 0).m_spr.Color = c; 
                        break;
                    case 12: 
                        if (returnSprite)
                            return GetSprite(new Rectangle(910, 389, 101, 54));
                        useDefaultNipples = false;
                        // Codes 12 to 14 turn off the default nipples; of the three, only code 12
                        // is tinted with c.
                        BodyApplicators.QuickStick(body, new Rectangle(910, 389, 101, 54), new Vector2(0, -25), 0).m_spr.Color = c; 
                        break;
                    case 13: 
                        if (returnSprite)
                            return GetSprite(new Rectangle(906, 454, 106, 55));
                        useDefaultNipples = false;
                        BodyApplicators.QuickStick(body, new Rectangle(906, 454, 106, 55), new Vector2(0, -22), 0); 
                        break;
                    case 14: 
                        if (returnSprite)
                            return GetSprite(new Rectangle(908, 515, 105, 85));
                        useDefaultNipples = false;
                        BodyApplicators.QuickStick(body, new Rectangle(908, 515, 105, 85), new Vector2(0, -10), 0); 
                        break;
                    case 15: //fakeskin nipples
                        if (returnSprite)
                            return GetSprite(new Rectangle(339, 68, 30, 23));
                        // Tinted with newColor and placed in slot 6, unlike the other body codes.
                        SpriteInstance dd = TextureContainer.GetSprite("images/humanClean", new Rectangle(339, 68, 30, 23), new Vector2());
                        dd.Color = newColor;
                        body.AddSticker(new StickerSprite(new AnimatedRenderSprite(dd), new Vector2(-20,0)), 6);
                        break;
                    //bondage bands
                    case 16: 
                        if (returnSprite)
                            return GetSprite(new Rectangle(497, 376, 48, 57));
                        useDefaultBikini = false;
                        StickerSprite c3 = BodyApplicators.QuickStick(body, new Rectangle(903, 181, 100, 25), new Vector2(0, 34), 0);
                        c3.m_spr.Color = c;
                        c3.m_spr.GetRenderSprite().FlatColor = false;
                        BodyApplicators.QuickStick(body, new Rectangle(497, 376, 48, 57), new Vector2(), 10).m_spr.Depth = c3.m_spr.Depth + 0.01f;
                        break;
                    case 17:
                        if (returnSprite)
                            return GetSprite(new Rectangle(545, 379, 42, 53));
                        useDefaultBikini = false;
                        c3 = BodyApplicators.QuickStick(body, new Rectangle(903, 181, 100, 25), new Vector2(0, 34), 0);
                        c3.m_spr.Color = c;
                        c3.m_spr.GetRenderSprite().FlatColor = false;
                        BodyApplicators.QuickStick(body, new Rectangle(545, 379, 42, 53), new Vector2(), 10).m_spr.Depth = c3.m_spr.Depth + 0.01f;
                        break; 
                    case 18: //bandage
                        if (returnSprite)
                            return GetSprite(new Rectangle(589, 379, 36, 53));
                        useDefaultBikini = false;
                        StickerSprite c4 = BodyApplicators.QuickStick(body, new Rectangle(903, 181, 100, 25), new Vector2(0, 34), 0);
                        c4.m_spr.Color = c;
                        c4.m_spr.GetRenderSprite().FlatColor = false;
                        BodyApplicators.QuickStick(body, new Rectangle(589, 379, 36, 53), new Vector2(), 10).m_spr.Depth = c4.m_spr.Depth + 0.01f;
                        break;
                    case 19:
                        if (returnSprite)
                            return GetSprite(new Rectangle(624, 352, 54, 45));
                        useDefaultBikini = false;
                        StickerSprite c5 = BodyApplicators.QuickStick(body, new Rectangle(903, 181, 100, 25), new Vector2(0, 34), 0);
                        c5.m_spr.Color = c;
                        c5.m_spr.GetRenderSprite().FlatColor = false;
                        BodyApplicators.QuickStick(body, new Rectangle(624, 352, 54, 45), new Vector2(), 10).m_spr.Depth = c5.m_spr.Depth + 0.01f;
                        break;
                    //More punk like items that are colored.
                    case 20: //body paint (red)
                        if (returnSprite)
                            return GetSprite(new Rectangle(502, 580, 28, 70));
                        BodyApplicators.QuickStick(body, new Rectangle(502, 580, 28, 70), new Vector2(0, -20), 0);
                        break;
                    case 21: //adidas
                        if (returnSprite)
                            return GetSprite(new Rectangle(707, 823, 104, 69));
                        BodyApplicators.QuickStick(body, new Rectangle(707, 823, 104, 69), new Vector2(0, -20), 0);
                        break;
                    case 22: //gold chain
                        if (returnSprite)
                            return GetSprite(new Rectangle(837, 771, 101, 71));
                        StickerSprite c6 = BodyApplicators.QuickStick(body, new Rectangle(837, 771, 101, 71), new Vector2(0, -20), 0);
                        // Tinted with c, and it turns off the default nipples.
                        c6.m_spr.Color = c;
                        useDefaultNipples = false;
                        break;
                    case 23: //beads
                        if (returnSprite)
                            return GetSprite(new Rectangle(838, 739, 101, 25));
                        BodyApplicators.QuickStick(body, new Rectangle(838, 739, 101, 25), new Vector2(0, 14), 0);
                        break;
                    case 24: //green skirt
                        if (returnSprite)
                            return GetSprite(new Rectangle(751, 675, 49, 61));
                        BodyApplicators.QuickStick(body, new Rectangle(751, 675, 49, 61), new Vector2(0, -8), 0);
                        break;
                    case 25: //Blue skirt
                        if (returnSprite)
                            return GetSprite(new Rectangle(807, 661, 69, 69));
                        BodyApplicators.QuickStick(body, new Rectangle(807, 661, 69, 69), new Vector2(0, -20), 0);
                        break;
                    case 26: //leo.
                        if (returnSprite)
                            return GetSprite(new Rectangle(879, 657, 82, 71));
                        useDefaultNipples = false;
                        BodyApplicators.QuickStick(body, new Rectangle(879, 657, 82, 71), new Vector2(0, -8), 0);
                        break;
                    case 27: //Leog
                        if (returnSprite)
                            return GetSprite(new Rectangle(797, 579, 76, 76));
                        useDefaultNipples = false;
                        BodyApplicators.QuickStick(body, new Rectangle(797, 579, 76, 76), new Vector2(0, -14), 0);
                        break;
                    case 28:
                        if (returnSprite)
                            return GetSprite(new Rectangle(873, 607, 62, 43));
                        StickerSprite c7 = BodyApplicators.QuickStick(body, new Rectangle(873, 607, 150, 43), new Vector2(0, -60), 0);
                        // Depth lowered by 0.5 from the value QuickStick set.
                        c7.m_spr.Depth -= 0.5f;
                        break;
                    case 29: //Star asses
                        if (returnSprite)
                            return GetSprite(new Rectangle(763, 645, 22, 22));
                        useDefaultNipples = false;
                        // Two copies of one rectangle placed symmetrically at x -28 and x 28.
                        BodyApplicators.QuickStick(body, new Rectangle(763, 645, 22, 22), new Vector2(-28, -24), 0);
                        BodyApplicators.QuickStick(body, new Rectangle(763, 645, 22, 22), new Vector2(28, -24), 0);
                        break;
                    case 30: //Devil waist
                        if (returnSprite)
                            return GetSprite(new Rectangle(762, 581, 30, 57));
                        useDefaultBikini = false;
                        StickerSprite c8 = BodyApplicators.QuickStick(body, new Rectangle(903, 181, 100, 25), new Vector2(0, 34), 0);
                        c8.m_spr.Color = c;
                        c8.m_spr.GetRenderSprite().FlatColor = false;
                        BodyApplicators.QuickStick(body, new Rectangle(762, 581, 30, 57), new Vector2(), 10).m_spr.Depth = c8.m_spr.Depth + 0.01f;
                        break;
                    //adding in old skool stuff because at jam, boxers were unlocked at the beginning
                    case 31: //boxers and deathmask
                        if (returnSprite)
                            return GetSprite(new Rectangle(745, 750, 84, 57));
                        useDefaultLegBands = false;
                        // The 84-wide region is split into two 42-wide halves for slots 3 and 4,
                        // while the preview shows the whole region. The default leg bands are
                        // turned off.
                        BodyApplicators.QuickStick(body, new Rectangle(745, 750, 42, 57), new Vector2(0, 16), 3);
                        BodyApplicators.QuickStick(body, new Rectangle(787, 750, 42, 57), new Vector2(0, 16), 4);
                        break;

                    // Body codes above 31 add nothing.
                    default:
                        break;
                }
            }
            // Reached in preview mode only when no earlier case returned, for example for a nil
            // outfit or a body code above 31. This sprite does not go through GetSprite, so
            // FlatColor is not set on it.
            if (returnSprite)
                return TextureContainer.GetSprite("images/humanClean", new Rectangle(458, 163, 64, 56), new Vector2());

            //Now, apply this only when we need to.
            if (useDefaultEyes)
            {
                // Defaults are applied after all items, using the random values drawn at the
                // start.
                BodyApplicators.ApplyEyes(body, eye_space_x, eye_x, eye_y, eye_y_change);
            }
            if (useDefaultNipples)
            {
                BodyApplicators.ApplyNipples(body, nip_x, nip_y);
            }
            if (useDefaultMouth)
            {
                BodyApplicators.ApplyMouth(body, mouth_l_x, mouth_r_x, mouth_bend, mouth_len);
            }
            if (useDefaultBikini)
            {
                // The bikini and all three band defaults take c.
                BodyApplicators.ApplyBikini(body, c);
            }
            if (useDefaultArmBands)
            {
                BodyApplicators.ApplyArmBands(body, c);
            }
            if (useDefaultLegBands)
            {
                BodyApplicators.ApplyLegBands(body, c);
            }
            if (useDefaultHeadBand)
            {
                BodyApplicators.ApplyHeadBand(body, c);
            }
            // Safe-for-work mode throws away every sticker added above and rebuilds a fixed look.
            // That look is the default eyes and head band, the face code 2 and code 3 stickers,
            // and the suit image cut into the same ten regions as a custom body. Preview calls
            // never reach this block, so previews still show the chosen items.
            if (SaveManager.SafeForWork)
            {
                // Clearing runs after the defaults were added, so it removes them too; the eyes
                // and head band are added again right after.
                body.ClearStickers();
                BodyApplicators.ApplyEyes(body, eye_space_x, eye_x, eye_y, eye_y_change);
                BodyApplicators.ApplyHeadBand(body, c);
                body.AddSticker(new StickerSprite(new AnimatedRenderSprite(TextureContainer.GetSprite("images/humanClean", new Rectangle(269, 160, 50, 17), new Vector2())), new Vector2(0, 10)), 9);
                // Placed with the random eye values, as face code 3 is.
                StickerSprite css = new StickerSprite(new AnimatedRenderSprite(TextureContainer.GetSprite("images/humanClean", new Rectangle(299, 139, 14, 14), new Vector2())), new Vector2(eye_x, -eye_y + eye_y_change));
                body.AddSticker(css, 9);
                Texture2D tex = TextureContainer.GetTexture("images/suit");
                StickerSprite ss = BodyApplicators.StickFromFile("images/suit", body, new Rectangle(119, 0, 148, 166), new Vector2(0, 4), 0);
                ss.m_spr.Depth += 0.02f; ss.m_spr.Color = c;
                ss = BodyApplicators.StickFromFile("images/suit", body, new Rectangle(120, 166, 77, 102), new Vector2(3, 0), 1);
                ss.m_spr.Depth += 0.02f; ss.m_spr.Color = c;
                ss = BodyApplicators.StickFromFile("images/suit", body, new Rectangle(120, 268, 77, 92), new Vector2(3, 2), 3);
                ss.m_spr.Depth += 0.02f; ss.m_spr.Color = c;
                ss = BodyApplicators.StickFromFile("images/suit", body, new Rectangle(197, 166, 77, 102), new Vector2(-3, 0), 2);
                ss.m_spr.Depth += 0.02f; ss.m_spr.Color = c;
                ss = BodyApplicators.StickFromFile("images/suit", body, new Rectangle(120, 268, 77, 92), new Vector2(3, 2), 4);
                ss.m_spr.Depth += 0.02f; ss.m_spr.Color = c;
                ss = BodyApplicators.StickFromFile("images/suit", body, new Rectangle(0, 0, 119, 57), new Vector2(0, 0), 5);
                ss.m_spr.Depth += 0.02f; ss.m_spr.Color = c;
                ss = BodyApplicators.StickFromFile("images/suit", body, new Rectangle(0, 57, 119, 55), new Vector2(-4, 0), 7);
                ss.m_spr.Depth += 0.02f; ss.m_spr.Color = c;
                ss = BodyApplicators.StickFromFile("images/suit", body, new Rectangle(0, 112, 119, 57), new Vector2(0, 0), 6);
                ss.m_spr.Depth += 0.02f; ss.m_spr.Color = c;
                ss = BodyApplicators.StickFromFile("images/suit", body, new Rectangle(0, 169, 119, 55), new Vector2(4, 0), 8);
                ss.m_spr.Depth += 0.02f; ss.m_spr.Color = c;
                ss = BodyApplicators.StickFromFile("images/suit", body, new Rectangle(14, 237, 80, 89), new Vector2(0, 6), 10);
                // The slot 10 region keeps its own color; only the other nine suit pieces are
                // tinted with c.
                ss.m_spr.Depth += 0.02f;
            }
            // Returns null in apply mode; callers that need a sprite must pass returnSprite true.
            return null;
        }
    }
}
