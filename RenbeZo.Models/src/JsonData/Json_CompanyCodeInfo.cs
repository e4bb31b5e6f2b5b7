/*
 * Holds a service reply made of a status number, a message, and a result whose only field is a
 * code string. The result stays null unless it is set.
 */
using System.Runtime.Serialization;

namespace RenbeZo.Models.JsonData
{
    public class Json_CompanyCodeInfo
    {

        [DataMember]
        public string message
        {
            get;
            set;
        }

        [DataMember]
        public int status
        {
            get;
            set;
        }

        [DataMember]
        public CompanyCodeInfo result
        {
            get;
            set;
        }
    }
    public class CompanyCodeInfo
    {
        [DataMember]
        public string code
        {
            get;
            set;
        }
    }
}
