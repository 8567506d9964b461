/*
 * Declares a static main method with an empty body, so calling it does nothing.
 */
#region

using System.Windows;
using LogUtil;
using Newtonsoft.Json;
using Tramitedoc.logic.exceptions;
using Tramitedoc.logic.service;
using Tramitedoc.logic.util;
using WebSocketSharp;

#endregion

namespace Tramitedoc.logic.webSocket
{
    internal class Run
    {
        public static void main()
        {
        }
    }
}
