/*
 * Plain data classes for login session state and for an add-user reply, whose userDet field nests
 * the serializable AddUserDetails record.
 */
namespace ModelObjects.DTO.Users
{
    public class UserLogin
    {
        public bool isLogin;
        public string version;
        public bool isUserSessionExists;
        public int manuallyModified;
        public int sessionCount;
        public int sessionSaveCount;
        public int level;
        public double ts;
    }

    public class AddUserResponse
    {
        /// <summary>
        /// This status is a string, unlike the integer status in BaseResponse.
        /// </summary>
        public string status;
        public AddUserDetails userDet;
    }

    [System.Serializable]
    public class AddUserDetails
    {
        public string username;
        public string name;
        public string fbname;
        public string uid;
        public string image_path;
    }
}
