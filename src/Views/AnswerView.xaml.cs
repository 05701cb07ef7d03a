/*
 * Shows the answers after a flash anzan round and lets the user step through them. On load it
 * reads QuestionManager's question count and the answer count stored in FlashWindow. A single
 * question shows its answer at once. Several questions start at the first entry of Answers, and
 * the next button advances them one at a time. After the last answer the user can replay from the
 * first or return to question setup, which resets QuestionManager, opens the setup window chosen
 * by Set_all_at_once and finishes FlashWindow after a short delay.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Media.Animation;

using System.Linq;
namespace FlashAnzanKyogi.Views
{
    /// <summary>
    /// 答えを確認する画面
    /// AnswerView.xaml の相互作用ロジック
    /// </summary>
    public partial class AnswerView : BaseView
    {
        /// <summary>
        /// 1-based position in QuestionManager.Answers of the answer on screen; the array index
        /// used is curCount - 1.
        /// </summary>
        private int curCount;
        /// <summary>
        /// Number shown in label_No; it starts one past FlashWindow's stored answer count and rises
        /// together with curCount.
        /// </summary>
        private int curDisplayCount;
        /// <summary>
        /// Set to true once the replay button is pressed; while it is true, stepping through
        /// answers plays no sound.
        /// </summary>
        private bool answer_re_disyplay;
        /// <summary>
        /// AnswerView
        /// </summary>
        public AnswerView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The flag is cleared here, so the answer sound always plays on load. Example: Count 3 and
        /// a stored count of 4 show "5問目" with Answers[0], and only the next button is visible.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            answer_re_disyplay = false;
            curCount = QuestionManager.Instance.Count;
            curDisplayCount = FlashWindow.Instance.Getdiplay_answer_count() + 1;


            label_No.Content = curDisplayCount.ToString() + "問目";
            label_answer.Content = String.Format("{0:#,0}", QuestionManager.Instance.CurrentQuestion.Answer);

            // A count of 0 or 1 shows CurrentQuestion.Answer and offers only the setup button,
            // with no stepping.
            if (curCount <= 1)
            {
                button_see_answer_first.Visibility = Visibility.Hidden;
                button_see_answer_next.Visibility = Visibility.Hidden;
                button_question_setting.Visibility = Visibility.Visible;
            }
            else
            {
                curCount = 1;
                label_No.Content = curDisplayCount.ToString() + "問目";

                int[] set = QuestionManager.Instance.Answers;

                label_answer.Content = String.Format("{0:#,0}", set[curCount - 1]);
                button_see_answer_first.Visibility = Visibility.Hidden;
                button_see_answer_next.Visibility = Visibility.Visible;
                button_question_setting.Visibility = Visibility.Hidden;
            }
            if (!answer_re_disyplay)
            {
                SoundManager.PlaySound(SoundManager.SoundType.Answer);
            }

        }

        /// <summary>
        /// Replays from Answers[0], with the label restarting at the stored count plus one. The
        /// flag is set before the sound check, so no sound plays in the replay or in later next
        /// clicks.
        /// </summary>
        private void button_see_answer_first_Click(object sender, RoutedEventArgs e)
        {
            answer_re_disyplay = true;
            curCount = 1;
            curDisplayCount = FlashWindow.Instance.Getdiplay_answer_count() + 1;

            label_No.Content = curDisplayCount.ToString() + "問目";

            int[] set = QuestionManager.Instance.Answers;

            label_answer.Content = String.Format("{0:#,0}", set[curCount - 1]);
            button_see_answer_first.Visibility = Visibility.Hidden;
            button_see_answer_next.Visibility = Visibility.Visible;
            button_question_setting.Visibility = Visibility.Hidden;

            if (!answer_re_disyplay)
            {
                SoundManager.PlaySound(SoundManager.SoundType.Answer);
            }
        }

        /// <summary>
        /// The next button is hidden first, so it stays hidden if curCount already equals Count.
        /// Example with Count 3: going from 1 to 2 shows Answers[1] and shows next again; going
        /// from 2 to 3 shows Answers[2] and reveals the replay and setup buttons.
        /// </summary>
        private void button_see_answer_next_Click(object sender, RoutedEventArgs e)
        {
            button_see_answer_next.Visibility = Visibility.Hidden;

            if (curCount < QuestionManager.Instance.Count)
            {
                curCount++;
                curDisplayCount++;

                label_No.Content = curCount.ToString() + "問目";
                label_No.Content = curDisplayCount.ToString() + "問目";

                int[] set = QuestionManager.Instance.Answers;

                label_answer.Content = String.Format("{0:#,0}", set[curCount - 1]);

                // Reaching the last answer swaps the next button for the replay and setup buttons.
                if (curCount == QuestionManager.Instance.Count)
                {
                    button_see_answer_first.Visibility = Visibility.Visible;
                    button_question_setting.Visibility = Visibility.Visible;
                }
                else
                {
                    button_see_answer_first.Visibility = Visibility.Hidden;
                    button_see_answer_next.Visibility = Visibility.Visible;
                }
                if (!answer_re_disyplay)
                {
                    SoundManager.PlaySound(SoundManager.SoundType.Answer);
                }
            }
        }

        /// <summary>
        /// The button stays disabled until the new window has rendered and the 500 ms timer fires,
        /// so repeated clicks cannot open more windows in the meantime.
        /// </summary>
        private void button_question_setting_Click(object sender, RoutedEventArgs e)
        {
            (sender as Button).IsEnabled = false;
            QuestionManager.Instance.ResetAnswers();
            QuestionManager.Instance.ResetCount();
            // Stores Display_Count as the value that the next Page_Loaded reads back and adds one
            // to.
            FlashWindow.Instance.Setdiplay_answer_count(QuestionManager.Instance.Display_Count);




            // Existing windows are looked up before the new one is created, so FirstOrDefault
            // finds an earlier instance; that instance is closed after the new window is shown.
            var nextWindow_QI = System.Windows.Application.Current.Windows.OfType<QuestionInfoWindow>().FirstOrDefault();
            var next_Window_QI_record = System.Windows.Application.Current.Windows.OfType<QuestionInfo_record_Window>().FirstOrDefault();

            //問題を自由に作るか否かで分岐
            if (QuestionManager.Instance.Set_all_at_once)
            {
                //問題一括作成
                QuestionInfo_record_Window window = new QuestionInfo_record_Window();
                window.Activated += (_sender, _e) =>
                {
                };

                window.ContentRendered += (_sender, _e) =>
                {
                    // The new window becomes the application's MainWindow before
                    // FlashWindow.Finish runs on the timer tick.
                    System.Windows.Application.Current.MainWindow = window;

                    // 試験画面とこの画面の切り替えは、瞬時に行われるようにした
                    System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();
                    int WAIT = 500;
                    timer.Interval = new TimeSpan(0, 0, 0, 0, WAIT);
                    timer.Tick += (_s2, _e2) =>
                    {
                        (sender as Button).IsEnabled = true;
                        // Stopping the timer inside its own tick makes it fire only once.
                        timer.Stop();
                        FlashWindow.Finish();
                    };
                    timer.Start();
                };

                window.Show();
                if (next_Window_QI_record != null)
                {
                    next_Window_QI_record.Close();
                }
            }
            else
            {
                //自由に問題を作成
                QuestionInfoWindow window = new QuestionInfoWindow();
                window.Activated += (_sender, _e) =>
                {
                };

                // Same sequence as the batch branch, using QuestionInfoWindow.
                window.ContentRendered += (_sender, _e) =>
                {
                    System.Windows.Application.Current.MainWindow = window;

                    // 試験画面とこの画面の切り替えは、瞬時に行われるようにした
                    System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();
                    int WAIT = 500;
                    timer.Interval = new TimeSpan(0, 0, 0, 0, WAIT);
                    timer.Tick += (_s2, _e2) =>
                    {
                        (sender as Button).IsEnabled = true;
                        timer.Stop();
                        FlashWindow.Finish();
                    };
                    timer.Start();
                };

                window.Show();
                if (nextWindow_QI != null)
                {
                    nextWindow_QI.Close();
                }
            }

        }
    }
}
