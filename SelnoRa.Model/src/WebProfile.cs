/*
 * Holds a user's profile fields and photo, which only Clear, SetProfile and SetPhoto can change.
 * The constructor clears everything, so the strings start empty and the photo starts null.
 */
namespace SelnoRa.Model
{
    public class WebProfile
    {
        public int UID { get; private set; }

        public string UserName { get; private set; }

        public string FirstName { get; private set; }

        public string LastName { get; private set; }

        public string Country { get; private set; }

        public string Club { get; private set; }

        public object Photo { get; private set; }

        public WebProfile()
        {
            Clear();
        }

        public void Clear()
        {
            UID = 0;
            UserName = string.Empty;
            FirstName = string.Empty;
            LastName = string.Empty;
            Country = string.Empty;
            Club = string.Empty;
            Photo = null;
        }

        public string FullName
        {
            get
            {
                // The last name is joined with a space only when it is present: "Ann" and "Lee"
                // give "Ann Lee", while "Ann" and "" give "Ann".
                string name = FirstName;

                if (!string.IsNullOrEmpty(LastName))
                    name += " " + LastName;

                return name;
            }
        }

        /// <summary>
        /// Store parsed profile data
        /// </summary>
        public void SetProfile(int uid, string userName, string firstName, string lastName, string country, string club)
        {
            // Photo is left as it is here; it is set only through SetPhoto or reset by Clear.
            UID = uid;
            UserName = userName;
            FirstName = firstName;
            LastName = lastName;
            Country = country;
            Club = club;
        }

        /// <summary>
        /// Store parsed profile photo
        /// </summary>
        public void SetPhoto(object photo)
        {
            Photo = photo;
        }
    }
}
