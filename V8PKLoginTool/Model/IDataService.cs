/*
 * Contract for fetching one DataItem, passed with any error to a callback.
 */
using System;

namespace V8PKLoginTool.Model
{
    public interface IDataService
    {
        void GetData(Action<DataItem, Exception> callback);
    }
}
