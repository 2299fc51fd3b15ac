/*
 * Abstract base whose subclasses each supply a read-only DBSession.
 */
namespace Briririx.ParkMaster.Common.Auxiliary
{
    public abstract class ClientConfigurator
    {
        public abstract Briririx.ParkMaster.Common.DataAccess.DBSession DBSession
        {
            get;
        }
    }
}
