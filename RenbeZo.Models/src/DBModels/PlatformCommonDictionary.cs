/*
 * Serializable holder for a single string, Key_1, kept in a private field behind a plain get/set
 * property, and null until assigned.
 */
using System;

namespace RenbeZo.Models.DBModels
{
    [Serializable]
    public class PlatformCommonDictionary
    {
        #region STATICS
        #endregion

        #region FIELDS
        private string key_1;
        #endregion

        #region CONSTRUCTIONS
        #endregion

        #region PROPERTIES
        public string Key_1
        {
            get { return this.key_1; }
            set { this.key_1 = value; }
        }
        #endregion

        #region DELEGATES & EVENTS
        #endregion
    }
}
