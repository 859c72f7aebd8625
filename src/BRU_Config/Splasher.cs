/*
 * Shows and closes a loading window that runs on its own STA thread, so it keeps painting while
 * the calling thread is busy. ShowSplash queues a close of any previous window on that window's
 * dispatcher. It then starts a thread that creates the window, stores it in Splash and shows it
 * modally, and it waits until the window is stored. CloseSplash queues the close the same way but
 * leaves mSplash pointing at the closed window.
 */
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
        public static void ShowSplash() {
            if(mSplash!=null){
                // Taken now, as the new thread may replace mSplash before this runs.
                Window Прежний = mSplash;
                Прежний.Dispatcher.BeginInvoke(new Action(
                    () => {
                        Прежний.Close();
                    }
                    ));
            }
            // Returns once the new window is in mSplash, so a CloseSplash right after closes it.
            var Создан = new ManualResetEvent(false);
            var t = new Thread(
              new ThreadStart(
                () => { 
                    Splash = new BRU_Config.Dialogs.Loading();
                    Window Окно = Splash;
                    Создан.Set();
                    // ShowDialog runs this thread's message loop until the window closes, after
                    // which the thread ends.
                    Окно.ShowDialog();
                }
              )
            );

            // WPF windows require an STA thread.
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            Создан.WaitOne();
        }
        public static void CloseSplash(){

            if(mSplash!=null){
                Window Закрываемый = mSplash;
                Закрываемый.Dispatcher.BeginInvoke(new Action(
                    () => {
                        Закрываемый.Close();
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
