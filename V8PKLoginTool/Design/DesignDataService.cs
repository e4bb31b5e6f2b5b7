using System;
using V8PKLoginTool.Model;
 
namespace V8PKLoginTool.Design
{
    /// <summary>
    /// Service used to generate design data for use in the visual designer.
    /// </summary>
    public class DesignDataService : IDataService
    {
        /// <summary>
        /// Gets the current (fake) item.
        /// </summary>
        public void GetData(Action<DataItem, Exception> callback)
        {
            // Use this to create design time data

            var item = new DataItem("Welcome to MVVM Light [design]");
            // The callback runs synchronously with a fixed item and a null exception, meaning no
            // error.
            callback(item, null);
        }
    }
}
