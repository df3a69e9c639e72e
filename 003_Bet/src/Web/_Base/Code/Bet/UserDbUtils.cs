/*
 * Keeps user accounts in an XML data file: each call loads the file through DbXUtils, finds User
 * elements under /JellyPotData/Users, changes attributes and saves the whole document back.
 * Passwords are stored as a hash of the password, the shared hs string and a per-user salt, so
 * SetPwd, Login and EditPwd must join these parts in the same order. Methods that change or remove
 * a user then clear that user's UserInfo cache entry, so later reads see the saved data.
 */
using System;
using GalviRen;
using System.Xml;

namespace Bet.JellyPot
{
public class UserDbUtils
{

    protected UserDbUtils() { }

    
    internal static XmlDocument GetUsersXDoc()
    {
        XmlDocument doc = DbXUtils.GetXmlFile(DbXUtils.DataFile.Users);
        return doc;
    }

    /// <summary>
    /// Returns true as soon as the file holds at least one User element.
    /// </summary>
    internal static bool IsUsersDefined()
    {
        XmlDocument doc = GetUsersXDoc();

        XmlElement root = doc.DocumentElement;

        XmlNodeList userNodes = doc.DocumentElement.SelectNodes(string.Format(@"/JellyPotData/Users/User"));

        if (userNodes == null || userNodes.Count == 0) return false;

        return true;
    }



    internal static int Login(string login, string pwd)
    {
        return Login(login, pwd, false);
    }


    /// <summary>
    /// Without verifyOnly, a successful login also moves timeLastLoginA into timeLastLoginB, stores
    /// the current time in timeLastLoginA and saves the file.
    /// </summary>
    internal static int Login(string login, string pwd, bool verifyOnly)
    {

        // vrací userID.
        // Když uživatel neexistuje nebo nesouhlasí heslo, je vrácena 0

        XmlDocument doc = GetUsersXDoc();

        XmlNodeList userNodes = doc.DocumentElement.SelectNodes(string.Format(@"/JellyPotData/Users/User"));


        foreach (XmlElement node in userNodes)
        {

            // All three tests must pass: login name equal ignoring case, stored pwd equal to the
            // hash of the given password plus hs plus the stored salt, and access Allowed, where a
            // missing or unreadable access counts as Denied.
            if (Strings.Compare(login, XmlUtils.Attribute(node, "login"), Case.Insenzitive)
                && XmlUtils.Attribute(node, "pwd").Equals(Crypto.HashBase64(pwd + hs + XmlUtils.Attribute(node, "salt")))
                && Conv.ToEnum<UserAccess>(node, "access", UserAccess.Denied) == UserAccess.Allowed)
            {

                int userID = Conv.ToInt( XmlUtils.Attribute(node, "userID"), -1);
                // A matching user without a numeric userID stops the login with an exception
                // rather than returning 0, which callers treat as a failed login.
                if (userID == -1) throw new CmsDataException("Uživatel má v datovém souboru uvedeno neplatné userID.");

                if (!verifyOnly)
                {
                node.SetAttribute( "timeLastLoginB" , XmlUtils.Attribute(node, "timeLastLoginA"));
                node.SetAttribute("timeLastLoginA", XmlUtils.FormatCzDateTime( DateTime.Now));

                DbXUtils.SaveXmlFile(DbXUtils.DataFile.Users, doc);
                }

                return userID;


            }


        }


        return 0;

    }




    /// <summary>
    /// Checks a password for the currently signed-in user in verifyOnly mode, so the last-login
    /// times are not changed and nothing is saved.
    /// </summary>
    public static bool VerifyPwd(string pwd)
    {

        int userId = Login(Glob.User.loginName, pwd, true);

        return (userId > 0);


    }

    /// <summary>
    /// Returns false when another user already has the name, compared ignoring case; the user's own
    /// node is skipped, so keeping one's current name passes.
    /// </summary>
    public static bool VerifyLoginName(int userID, string loginName)
    {
        XmlDocument doc = GetUsersXDoc();

        XmlNodeList userNodes = doc.SelectNodes("/JellyPotData/Users/User");

        if (userNodes == null || userNodes.Count == 0) return true;

        foreach (XmlElement node in userNodes)
        {

            if (Conv.ToInt(XmlUtils.Attribute(node, "userID"), -1) == userID) continue;

            if (Strings.Compare(loginName, XmlUtils.Attribute(node, "login"), Case.Insenzitive))
                return false; // login name already taken

        }

        return true;
    }



    /// <summary>
    /// The new ID is lastID plus one, and lastID is raised to it before the single save; for
    /// example lastID="7" gives user 8 and leaves lastID="8".
    /// </summary>
    public static int AddUser(string loginName, string pwd, UserAccess aceess, Rights r, string[] groups)
    {
        
        XmlDocument doc = GetUsersXDoc();

        XmlElement root = (XmlElement)doc.DocumentElement.SelectSingleNode("/JellyPotData/Users");

        int userID = Conv.ToInt(XmlUtils.Attribute(root, "lastID"), -1) + 1;
        // A missing or non-numeric lastID reads as -1, so the new ID comes out as 0, and this
        // check catches that case.
        if (userID == 0) throw new CmsDataException("V datovém souboru chybí atribut lastID nebo má neplatnou hodnotu.");

        root.SetAttribute("lastID", userID.ToString());


        DateTime now = DateTime.Now;

        XmlElement uNode = doc.CreateElement("User");
            uNode.SetAttribute("userID", userID.ToString());
            uNode.SetAttribute("login", loginName);
            SetPwd(uNode, pwd);
            uNode.SetAttribute("timePwdChange", XmlUtils.FormatCzDateTime(now));
            uNode.SetAttribute("rights", r.IntValue.ToString());
            // Groups are stored as one string, for example {"a", "b"} becomes "a, b".
            uNode.SetAttribute("groups", String.Join( ", " , groups) );
            uNode.SetAttribute("access", aceess.ToString() );
            uNode.SetAttribute("timeAccessChange", XmlUtils.FormatCzDateTime(now));


        root.AppendChild(uNode);

        DbXUtils.SaveXmlFile(DbXUtils.DataFile.Users, doc);

        return userID;

    }



    public static void EditUser(int userID, string loginName, UserAccess access, Rights r, string[] groups)
    {

        XmlDocument doc = GetUsersXDoc();

        XmlElement uNode = (XmlElement)doc.DocumentElement.SelectSingleNode(String.Format(@"/JellyPotData/Users/User[@userID=""{0}""]",userID));

        if (uNode == null) throw new CmsDataException("Pokus o editaci neexistujícího uživatele.");


        UserAccess dbAccess = Conv.ToEnum<UserAccess>(XmlUtils.Attribute(uNode, "access"), UserAccess.Denied);

        uNode.SetAttribute("login", loginName);
        uNode.SetAttribute("rights", r.IntValue.ToString());
        uNode.SetAttribute("groups", String.Join(", ", groups));
        
        // The access timestamp changes only when the access value really changes; the stored value
        // is read with Denied as its default.
        if ( access != dbAccess)
        {
            uNode.SetAttribute("access", access.ToString());
            uNode.SetAttribute("timeAccessChange", XmlUtils.FormatCzDateTime(DateTime.Now));
        }

        DbXUtils.SaveXmlFile(DbXUtils.DataFile.Users, doc);

        UserInfo.RemoveFromCache(userID);

    }


    public static void EditPwd(int userID, string pwd)
    {


        XmlDocument doc = GetUsersXDoc();

        XmlElement uNode = (XmlElement)doc.DocumentElement.SelectSingleNode(String.Format(@"/JellyPotData/Users/User[@userID=""{0}""]", userID));

        if (uNode == null) throw new CmsDataException("Pokus o editaci neexistujícího uživatele.");


        string dbPwd = XmlUtils.Attribute(uNode, "pwd");
        string newPwd = Crypto.HashBase64(pwd + hs + XmlUtils.Attribute(uNode, "salt"));

        // If the new password hashes to the stored value with the old salt, the salt and
        // timePwdChange stay as they are; otherwise SetPwd makes a new salt. The file is saved in
        // both cases.
        if (newPwd != dbPwd)
        {
            SetPwd(uNode, pwd);
            uNode.SetAttribute("timePwdChange", XmlUtils.FormatCzDateTime(DateTime.Now));
        }

        DbXUtils.SaveXmlFile(DbXUtils.DataFile.Users, doc);

        

    }




    public static void DeleteUser(int userID)
    {

        XmlDocument doc = GetUsersXDoc();

        XmlElement uNode = (XmlElement)doc.DocumentElement.SelectSingleNode(String.Format(@"/JellyPotData/Users/User[@userID=""{0}""]", userID));

        if (uNode == null) throw new CmsDataException("Pokus o editaci neexistujícího uživatele.");

        uNode.ParentNode.RemoveChild(uNode);


        DbXUtils.SaveXmlFile(DbXUtils.DataFile.Users, doc);

        UserInfo.RemoveFromCache(userID);

    }

    public static void UserDeleteAll()
    {

        XmlDocument doc = GetUsersXDoc();


        if (doc == null) return;

        XmlNodeList uNodes = doc.DocumentElement.SelectNodes(String.Format(@"/JellyPotData/Users/User"));

        if (uNodes == null) return;


        // Removing from the last index down means a removal cannot shift the positions of nodes
        // still to be visited.
        for (int i = uNodes.Count - 1; i >= 0; i--)
        {
            XmlNode uNode = uNodes[i];
            uNode.ParentNode.RemoveChild(uNode);
        }


        DbXUtils.SaveXmlFile(DbXUtils.DataFile.Users, doc);

        UserInfo.RemoveAllFromCache();

    }



    /// <summary>Uloží hash hesla uživatele s novou solí uživatele.</summary>
    protected static void SetPwd(XmlElement uNode, string pwd)
    {
        // Each call draws a fresh 16-character salt from saltAbc, so setting the same password
        // again gives a different stored hash.
        string salt = Crypto.RndString(saltAbc, 16);
        uNode.SetAttribute("salt", salt);
        uNode.SetAttribute("pwd", Crypto.HashBase64(pwd + hs + salt));
    }


    protected static string hs = "cmsAddUser";  // hash salt
    protected static string saltAbc = "abcdefghijklmnopqrstuvwxyz0123456789";  // znaky soli jednotlivého uživatele (atribut salt)

}
}
