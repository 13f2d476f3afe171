using System;
using System.Linq;
using System.Windows.Forms;
using System.Threading;

using Lorletor.Utils;

namespace Lorletor.LoopTester
{
    public static class Program
    {
        public static ProductBranding sBranding = new LoopTesterBranding.Default();

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // These two calls must come before any window is created.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Initialize stuff.
            Lorletor.Utils.Manage.Init( Lorletor.Utils.Reflection.GetEntryAssemblyPath() );

            // Get the Windows current UI culture from the current thread.  This allows us to
            // request for explicit culture sensitive resources
            Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;

            // Check if the /branding argument is specified and load that branding instead of
            // the built in default one. 
            for ( int index = 0; index < args.Length; index++ )
            {
                if ( args[ index ].Length > 0 && args[ index ][ 0 ] == '/' &&
                        args[ index ].StartsWith( "/branding:", StringComparison.InvariantCultureIgnoreCase ) )
                {
                    // Substring(10) drops the "/branding:" prefix, so "/branding:x.brand" gives
                    // "x.brand"; an empty value is passed on as is.
                    var brandingFile = args[ index ].Substring( 10 );
                    var newBranding = ProductBranding.sLoad( brandingFile );

                    // A branding that fails to load leaves the previous one in place; with several
                    // /branding arguments the last one that loads wins.
                    if ( newBranding != null )
                    {
                        sBranding = newBranding;
                    }
                }
            }

            // Branding must be settled before the main window is created, since nothing after this
            // point reapplies it.
            Application.Run( new MainWindow() );
        }
    }
}
