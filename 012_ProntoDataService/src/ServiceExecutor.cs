namespace ProntoDataService
{
    using System.ServiceProcess;

    static class ServiceExecutor
    {
        /// <summary>
        /// The main entry point for the process
        /// </summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[] { new Zentevik.Pronto.ProntoDataService.ProntoDataServer() };
            // This blocks until the service stops, and works only when the Service Control Manager
            // starts the process.
            ServiceBase.Run(ServicesToRun);
        }
    }
}
