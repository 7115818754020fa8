/*
 * Starts the process as a Windows service that hosts one SMCTAS instance.
 */
namespace ThinAgentService
{
    internal static class Program
    {
        private static void Main()
        {
            System.ServiceProcess.ServiceBase[] ServicesToRun = new System.ServiceProcess.ServiceBase[] {new SMCTAS()};
            // Blocks until the service controller stops the service.
            System.ServiceProcess.ServiceBase.Run(ServicesToRun);
        }
    }
}
