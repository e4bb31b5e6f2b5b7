/*
 * Serializable holder for a single string value, Key_1, with no other members or logic.
 */
using System;

namespace RenbeZo.Dao.DBModels
{
    [Serializable]
    public class PlatformCommonDictionary
    {
        private string key_1;

        public string Key_1
        {
            get { return key_1; }
            set { key_1 = value; }
        }
    }
}
