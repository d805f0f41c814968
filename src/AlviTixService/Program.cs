/*
 * Hosts the monitor as a Windows service. On start it builds AlviTixService from a settings file
 * under CommonApplicationData, exposes that one object over WCF net.tcp and starts polling. On
 * stop it halts polling and closes the host.
 */
using System;
using System.IO;
using System.ServiceModel;
using System.ServiceProcess;

namespace AlviTix
{
    class Program : ServiceBase
    {
        public const string Address = "net.tcp://localhost:8731/AlviTix";

        AlviTixService alviTix;
        ServiceHost serviceHost;

        static void Main()
        {
            ServiceBase.Run(new Program { ServiceName = "AlviTix" });
        }

        protected override void OnStart(string[] args)
        {
            alviTix = new AlviTixService(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "AlviTix", "AlviTix.xml"));
            // Passing an existing instance requires InstanceContextMode.Single on the service
            // class.
            serviceHost = new ServiceHost(alviTix);
            serviceHost.AddServiceEndpoint(typeof(IAlviTix), new NetTcpBinding(), Address);
            serviceHost.Open();
            alviTix.Start();
        }

        protected override void OnStop()
        {
            alviTix.Stop();
            serviceHost.Close();
        }
    }
}
