/*
 * Declares a public class whose only member is an empty parameterless constructor.
 */
using System.Net.Sockets;
using System.Net.NetworkInformation;
using Microsoft.VisualBasic;
using System.Security.Cryptography;

namespace ZtSapUtil
{
    public class ZtSapUtil
    {
        public ZtSapUtil()
        {

        }
    }
}
