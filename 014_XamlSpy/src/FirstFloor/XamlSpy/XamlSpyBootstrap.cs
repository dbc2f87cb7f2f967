/*
 * Starts the spy service from a settings string passed to Start, queuing the parse and start on
 * the dispatcher, and keeps the popup cue flag that either start path sets from parsed settings.
 */
using System;
using System.Windows;

namespace FirstFloor.XamlSpy
{
    public class XamlSpyBootstrap
    {
        static XamlSpyService service;
        
        /// <summary>
        /// True until parsed settings overwrite it.
        /// </summary>
        static bool renderCuesInPopup = true;
        public static bool RenderCuesInPopup
        {
            get { return renderCuesInPopup; }
        }

        internal static void SetRenderCuesInPopup(bool value)
        {
            renderCuesInPopup = value;
        }
        
        public static void Start(string args)
        {
            if (Application.Current == null)
                new Application();

            // BeginInvoke returns at once and parsing runs later on the dispatcher thread, so the
            // caller never learns whether the settings parsed; repeated calls start at most one
            // service.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                XamlSpySettings settings;
                if (service == null && XamlSpySettings.TryParse(args, out settings))
                {
                    SetRenderCuesInPopup(settings.RenderCuesInPopup);

                    service = new XamlSpyService { RemoteAddress = settings.Address, RemotePort = settings.Port, Password = settings.Password };
                    service.StartService();
                }
            }));
        }
    }
}
