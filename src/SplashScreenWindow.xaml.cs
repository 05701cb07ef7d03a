/*
 * Shows a splash window that, once loaded, starts a low-priority thread preparing every method
 * declared in the executing assembly for JIT. When content first renders, it resets the current
 * question and writes a history entry, retrying on failure. It then waits three seconds on a pool
 * task before opening StartupWindow and closing itself on the UI thread. Progress lines go to
 * QuestionManager's log only when the OutputLog setting is on.
 */
using FlashAnzan_Competition.Properties;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace FlashAnzanKyogi
{
    public partial class SplashScreenWindow : Window
    {
        public SplashScreenWindow()
        {
            this.InitializeComponent();
            // The notice stays hidden until Loaded, and OnContentRendered hides it again, so it
            // shows only between load and first render.
            this.label_notice.Visibility = Visibility.Hidden;
        }

        private void OnLoaded( object sender, RoutedEventArgs e)
        {
            this.label_notice.Visibility = Visibility.Visible;
            this.PreJIT();
        }

        private void OnContentRendered( object sender, EventArgs e)
		{
            this.WriteLog("OnContentRendered():Begin");
            // This runs on the UI thread, so with repeated WriteHistory failures it blocks the
            // dispatcher for up to about 2.5 seconds before the delay task is started.
            this.WriteBlankHistory();
            this.label_notice.Visibility = Visibility.Hidden;
			
            try
            {
                var run = new System.Threading.Tasks.Task(async () =>
                {
                    await System.Threading.Tasks.Task.Delay(3000);

                    this.WriteLog("OnContentRendered() Task Begin");
                    // Windows must be created and closed on the dispatcher thread, so the pool
                    // task marshals back with Invoke; StartupWindow is shown before this window
                    // closes.
                    this.Dispatcher.Invoke(() =>
                    {
                        this.WriteLog("OnContentRendered(): Dispatcher.Invoke Begin");

                        StartupWindow window = new StartupWindow();
                        window.Show();
                        this.WriteLog("OnContentRendered(): Show StartupWindow");

                        this.Close();
                        this.WriteLog("OnContentRendered(): Close SplashWindow");
                    });

                    this.WriteLog("OnContentRendered(): Task End");
                });
                run.Start();
            }
            catch(Exception se)
            {
                MessageBox.Show("エラーが発生したため終了します。\r\n\r\n【原因】\r\n" + se.Message, "フラッシュ暗算", MessageBoxButton.OK, MessageBoxImage.Error);
                Application.Current.Shutdown();
                return;
            }
            this.WriteLog("OnContentRendered():End");
        }

        private void WriteLog( string log )
        {
            if ( Settings.Default.OutputLog )
            {
                // Each entry is the message followed by an empty string, handed over as one list.
                List<string> list = new List<string>();
                list.Insert( 0, log );
                list.Add( "" );

                QuestionManager.Instance.WriteLog( list );
            }
        }

        /// <summary>
        /// 全てのメソッドのJITを予めキック
        /// </summary>
        private void PreJIT()
        {
            this.WriteLog("PreJIT():Begin");
            Thread thread = new Thread( () =>
            {
                this.WriteLog("PreJIT(): Thread Begin");

                // DeclaredOnly keeps inherited methods from being prepared again under each
                // derived type.
                const BindingFlags bf = BindingFlags.DeclaredOnly
                                        | BindingFlags.NonPublic
                                        | BindingFlags.Public
                                        | BindingFlags.Instance
                                        | BindingFlags.Static;

                foreach ( Type type in Assembly.GetExecutingAssembly().GetTypes() )
                {
                    this.WriteLog("PreJIT(): type=: " + type.ToString());

                    foreach ( var method in type.GetMethods( bf ) )
                    {
                        RuntimeHelpers.PrepareMethod( method.MethodHandle );
                    }
                }

                this.WriteLog("PreJIT(): Thread End");
            } ) {
                Priority = ThreadPriority.Lowest,
            };
            thread.Start();

            this.WriteLog("PreJIT():End");
        }

        /// <summary>
        /// 空暗算記録削除
        /// </summary>
        private void WriteBlankHistory()
        {
            this.WriteLog("WriteBlankHistory():Begin");

            QuestionManager.Instance.ResetCurrentQuestion();
            this.WriteLog("WriteBlankHistory():ResetCurrentQuestion() called");

            const int retry = 5;
            // WriteHistory runs before each bound check: a first success writes once with no wait,
            // while constant failure gives six calls and five 500 ms sleeps, about 2.5 seconds.
            for ( int i = 0; !QuestionManager.Instance.WriteHistory() && (i < retry); i++)
            {
                this.WriteLog("WriteBlankHistory():WriteHistory() called");
                Thread.Sleep(500);
            }
            this.WriteLog("WriteBlankHistory():End");
        }
    }
}
