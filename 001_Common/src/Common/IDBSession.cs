using System;
using System.Data.SqlClient;
using Briririx.ParkMaster.Common.Audit;
using Briririx.ParkMaster.Common.Auxiliary;

namespace Briririx.ParkMaster.Common.DataAccess
{
    /// <summary>
    /// Declares an object that is similar to an ADO.NET sesison.
    /// It represents a single session to the physical data store.
    /// It provides a little wrapper over the ADO.NET connection,
    /// providing higher-level APIs, as well as some functions,
    /// such as command rebinding and stored procedure invocation.
    /// </summary>
    public interface IDBSession : IDisposable
    {


        SqlConnection Connection { get; }


        SqlCommand CreateCommand();


        SqlCommand CreateStoredProcedureCommand();


    }
}
