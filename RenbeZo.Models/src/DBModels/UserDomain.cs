/*
 * Serializable holder for one string, AdminID, kept in a private field behind a plain get/set
 * property and null until assigned.
 */
using System;

namespace RenbeZo.Models.DBModels
{
    [Serializable]
    public class UserDomain
    {
        #region STATICS
        #endregion

        #region FIELDS
        private string _AdminID;
        #endregion

        #region CONSTRUCTIONS
        #endregion

        #region PROPERTIES
        public string AdminID
        {
            get { return _AdminID; }
            set { _AdminID = value; }
        }
        #endregion

        #region DELEGATES & EVENTS
        #endregion
    }
}
