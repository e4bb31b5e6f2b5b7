/*
 * Serializable holder for a single string value, AdminID, with plain get and set.
 */
using System;
namespace RenbeZo.Dao.DBModels
{
    [Serializable]
    public class UserDomain
    {
        private string _AdminID;
        public string AdminID
        {
            get { return _AdminID; }
            set { _AdminID = value; }
        }
    }
}
