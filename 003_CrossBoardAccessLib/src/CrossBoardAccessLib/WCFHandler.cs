/*
 * Opens a single COMAccessClient when constructed and hands that same client to every
 * CrossBoardWrapper it creates. All boards obtained through one handler therefore share one
 * channel. Boards come either from a new Connect call, which yields a fresh device Guid, or from
 * the Guids the service already lists as registered crossboards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Sydevia.Devices.Common;
using Sydevia.Devices.CrossBoardAccessLib.WCFCOMAccess;
using Sydevia.Devices.CrossBoardLib;
using SerialDeviceLib;

namespace Sydevia.Devices.CrossBoardAccessLib
{
    internal class WCFHandler
    {
        private COMAccessClient client;
        public WCFHandler()
        {
            try
            {
                client = new COMAccessClient();
                client.Open();
                // The result is discarded; the call only checks that the service answers. On
                // timeout or communication failure the client is aborted and the exception
                // rethrown.
                client.GetRegisteredDevices(DType.CROSSBOARD);
            }
            catch (TimeoutException exc)
            {
                client.Abort();
                throw;
            }
            catch (CommunicationException exc)
            {
                client.Abort();
                throw;
            }
        }


        public ICrossBoard Create(DeviceConnectionParams parms)
        {
            // The isSaveSettings argument is passed as false.
            Guid device = client.Connect(DType.CROSSBOARD,parms, false);
            return new CrossBoardWrapper(device,client);
        }

        public ICrossBoard[] GetRegisterdBoards()
        {
            // Each returned Guid becomes its own wrapper. An empty list yields an empty array.
            Guid[] guids = client.GetRegisteredDevices(DType.CROSSBOARD);
            List<ICrossBoard> list = new List<ICrossBoard>();
            foreach (Guid guid in guids)
            {
                list.Add(new CrossBoardWrapper(guid, client));
            }
            return list.ToArray();
        }

        public bool TestConnection(DeviceConnectionParams parms)
        {
            return client.TestConnection(DType.CROSSBOARD,parms);
        }
    }
}
