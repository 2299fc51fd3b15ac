/*
 * Summer-time flag conversions in which reading returns false whatever the bytes hold, and writing
 * stores zero at start whatever the value.
 */
using System;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Security.Cryptography;

namespace Sydevia.ParkMaster.Common.Compat
{
    public partial class Converter
    {
        public static bool ByteToSummer(short start, byte[] data)
        {
            return false;
        }        
        public static void SummerToByte(bool value, short start, byte[] data)
        {
            data[start] = 0;
        }                
    }
}
