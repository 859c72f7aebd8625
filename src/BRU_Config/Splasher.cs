using System;
using System.Threading;
using System.Windows;

namespace BRU_Config {
    public static class Splasher {
        #region Splash
        private static Window mSplash;
        public static Window Splash {
            get { 
                return mSplash; 
            }
            set {
                mSplash = value; 
            }
        }
        #endregion

        #region Splash methods
        /// <summary>
        /// Closes any earlier splash, then runs the Loading window modally on its own thread, so it
        /// keeps drawing while startup blocks the main thread.
        /// </summary>
        public static void ShowSplash() {
            if(mSplash!=null){
                mSplash.Dispatcher.BeginInvoke(new Action(
                    () => {
                        mSplash.Close();
                    }
                    ));
            }
            var t = new Thread(
              new ThreadStart(
                () => { 
                    Splash = new BRU_Config.Dialogs.Loading();
                    Splash.ShowDialog();
                }
              )
            );

            // WPF windows require an STA thread.
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
        }
        public static void CloseSplash(){

            if(mSplash!=null){
                // Close goes through the splash window's Dispatcher because the window belongs to
                // the splash thread.
                mSplash.Dispatcher.BeginInvoke(new Action(
                    () => {
                        mSplash.Close();
                    }
                    ));
                if(mSplash is IDisposable){
                    (mSplash as IDisposable).Dispose();
                }
            }
        }
        #endregion
    }
}
