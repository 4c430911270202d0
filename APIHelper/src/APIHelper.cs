/*
 * Acts as the platform factory behind the shared interface. Each Create method returns a new
 * wrapper around a Windows Runtime or .NET object, so shared code never touches those types
 * directly. RunAsync sends work to the UI dispatcher through the Dispatcher member.
 */
using System;
using System.Collections.Generic;
using APIHelperInterface;

using Windows.Networking;
using Windows.Networking.Connectivity;
using Windows.Networking.Sockets;
using Windows.UI.Core;
using System.Threading.Tasks;
using System.Runtime.InteropServices.WindowsRuntime;

namespace APIHelper
{
    public class APIHelper: IAPIHelper
    {
        public override IDatagramSocket CreateDatagramSocket() {
            return new DatagramSocketImpl();
        }

        public override ITimer CreateTimer() {
            return new TimerImpl();
        }

        public override IReadOnlyList<HostName> GetHostNames() {
            return NetworkInformation.GetHostNames();
        }

        public override IHttpWebRequest CreateHttpWebRequest(string url)
        {
            return new HttpWebRequestImpl(url);
        }

        public override IHttpWebRequest CreateRequest(string location, string baseUrl)
        {
            return new HttpWebRequestImpl(new Uri(new Uri(baseUrl), location).ToString());
        }

        public override IMessageDialog CreateMessageDialog()
        {
            return new MessageDialogImpl();
        }

        public override IPageNavigation CreatePageNavigation(Dictionary<string, Type> pageTypes)
        {
            return new PageNavigationImpl(pageTypes);
        }

        public override Task RunAsync(Action a)
        {
            // Without a Dispatcher the action is never run and null is returned instead of a Task,
            // so callers must check before awaiting.
            if (Dispatcher != null)
                return Dispatcher.RunAsync(CoreDispatcherPriority.Normal,
                                    new DispatchedHandler(() => { a.Invoke(); })).AsTask();

            return null;
        }
    }
}
