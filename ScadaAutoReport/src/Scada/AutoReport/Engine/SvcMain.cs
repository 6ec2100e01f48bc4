/*
 * Runs the engine as a Windows service named ScadaAutoReport: OnStart and OnStop hand over to the
 * one Manager created with the service, and Main passes the service to ServiceBase.Run.
 */
using System.ServiceProcess;

namespace Scada.AutoReport.Engine
{
    /// <summary>
    /// The service that runs the engine.
    /// <para>Служба, выполняющая движок.</para>
    /// </summary>
    public class SvcMain : ServiceBase
    {
        private readonly Manager manager = new Manager();

        public SvcMain()
        {
            ServiceName = "ScadaAutoReport";
        }

        protected override void OnStart(string[] args)
        {
            manager.StartService();
        }

        protected override void OnStop()
        {
            manager.StopService();
        }

        public static void Main()
        {
            Run(new SvcMain());
        }
    }
}
