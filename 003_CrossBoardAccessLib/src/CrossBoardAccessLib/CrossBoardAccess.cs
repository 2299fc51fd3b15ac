/*
 * Gives COM clients a static entry point for cross boards. Each public method first asks
 * GetService for a WCF handler and, when it gets one, delegates to it. Otherwise the method works
 * directly with the local DrvCrossBoard driver. The static flag isService decides which path later
 * calls take, so the first failed handler construction switches the whole process to local access.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.InteropServices;
using Sydevia.Devices.Common;
using Sydevia.Devices.CrossBoardLib;
using Sydevia.Devices.CrossBoardAccessLib.WCFCOMAccess;

namespace Sydevia.Devices.CrossBoardAccessLib
{
    /// <summary>
    /// AutoDual exposes the public members to COM clients through a dual interface, and the ProgId
    /// lets late-bound clients create the class by name.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("SydeVia.CrossBoardAccess")]
    [ComVisible(true)]
    public class CrossBoardAccess
    {
        public const int DEFAULT_ADDRESS = 81;
        /// <summary>
        /// Starts true and is set to false the first time constructing a WCFHandler throws; after
        /// that, GetService stops trying and returns null.
        /// </summary>
        static private bool isService = true;
        /// <summary>
        /// Holds only the handler built by the latest GetService call, since each call replaces it
        /// with a new instance.
        /// </summary>
        static private WCFHandler _service;
        
        #region Методы
        /// <summary>
        /// Метод GetRegisteredCrossBoards()
        /// </summary>
        /// <returns>массив зарегистрированных кроссплат</returns>
        public static ICrossBoard[] GetRegisteredCrossBoards()
        {
            WCFHandler service = GetService();
            if (service != null)
            {
                return service.GetRegisterdBoards();
            }
            else
            {
                List<ICrossBoard> boards = new List<ICrossBoard>();
                // On the local path, a null result from the driver yields an empty array rather
                // than null.
                DeviceConnectionParams[] parms = CrossBoardLib.DrvCrossBoard.GetRegisteredDevices();
                if (parms != null)
                {
                    foreach (DeviceConnectionParams param in parms)
                    {
                        boards.Add(new DrvCrossBoard(param));
                    }
                }
                return boards.ToArray();
            }
        }

        /// <summary>
        /// Метод TestConnection
        /// </summary>
        /// <param name="parms">параметры подключения</param>
        /// <returns>true, если кроссплата найдена</returns>
        public static bool TestConnection(DeviceConnectionParams parms)
        {
            WCFHandler service = GetService();
            if (service != null)
            {
                return service.TestConnection(parms);
            }
            else
            {
                // The local check probes the address and port at the driver's default baud rate.
                // It succeeds only when the reported name is exactly Cross_CUBE or Cross_USB, and
                // no answer gives false.
                DeviceInfo info = BaseStrihDriver.TestConnection(parms.DeviceAddress, parms.PortNumber, CrossBoardLib.DrvCrossBoard.DefaultBaudRate);
                return info != null ? info.name.Equals("Cross_CUBE") ||
                       info.name.Equals("Cross_USB") : false;
            }
        }

        private static WCFHandler GetService()
        {
            if (isService)
            {
                try
                {
                    _service = new WCFHandler();
                    isService = true;
                    return _service;
                }
                catch (Exception exc)
                {
                    isService = false;
                    return null;
                }
                    
            }
            else
            {
                return null;
            }
 
        }

        /// <summary>
        /// Метод Create
        /// </summary>
        /// <param name="parms">параметры подключения</param>
        /// <returns></returns>
        public static ICrossBoard Create(DeviceConnectionParams parms)
        {
            WCFHandler service = GetService();
            if (service != null)
            {
                return service.Create(parms);
            }
            else
            {
                return new DrvCrossBoard(parms);
            }
        }

        #endregion

    }
}
