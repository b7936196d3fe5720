using GameComponents;
using Renderer;
using Microsoft.Xna.Framework;

namespace GameComponents
{
    //a class to hold a full name
    public class TournamentName
    {
        public string FirstName;
        public string LastName;
        public string NickName;

        string m_initials; //initials only
        string m_fullName; //for the trophies and menus but not the chat box, includes the nickname
        string m_name; //for the chat box, first and last name

        public TournamentName(string firstName, string lastName = "", string nickname = "")
        {
            FirstName = firstName;
            LastName = lastName;
            NickName = nickname;

            m_name = FirstName + " " + LastName;

            // Nickname is quoted between the names: "Ann \"Ace\" Lee".
            if (nickname.Length > 0)
            {
                // Only the menus and trophies use this form; the chat name in m_name never carries
                // the nickname.
                m_fullName = FirstName + " " + "\"" + NickName + "\"" + " " + LastName;
            }
            else
            {
                m_fullName = m_name;
            }

            // With an empty last name only the first initial is used; with both empty the result
            // is just ".".
            if (LastName.Length > 0)
            { m_initials = (FirstName.Length > 0 ? FirstName[0] + "." : "") + LastName[0] + "."; }
            else
            {
                if (FirstName.Length > 0)
                {
                    m_initials = FirstName[0] + ".";
                }
                else
                {
                    m_initials = ".";
                }
            }
        }

        public string GetInitials() { return m_initials; }
        public string GetFullName() { return m_fullName; }
        public string GetName() { return m_name; }
    }
}
