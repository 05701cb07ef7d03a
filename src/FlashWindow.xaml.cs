using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace FlashAnzanKyogi
{
    /// <summary>
    /// 問題を表示する画面と答えを確認する画面
    /// FlashWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class FlashWindow : BaseWindow
    {
        /// <summary>
        /// The window made last. A new one is made for every question and every answer check, so
        /// the answer count and the competition names live in static fields.
        /// </summary>
        public static FlashWindow Instance;

        /// <summary>
        /// 答えを確認した最後の問題の番号
        /// </summary>
        private static int diplay_answer_count;
        private static string competition_name;
        private static string competition_name2;

        public FlashWindow()
        {
            InitializeComponent();
            AdjustFullScreen(grid_wrapper);
            Instance = this;
            label_name.Content = competition_name;
            label_name2.Content = competition_name2;
        }

        public int Getdiplay_answer_count()
        {
            return diplay_answer_count;
        }

        public void Setdiplay_answer_count(int count)
        {
            diplay_answer_count = count;
        }

        public void SetCompetitionName(string name)
        {
            competition_name = name;
        }

        public void SetCompetitionName2(string name)
        {
            competition_name2 = name;
        }

        /// <summary>
        /// Flashes a new question: Settings.Time is the time of the whole question, shared among
        /// its numbers. After the last one the question is recorded and the setup window comes
        /// back, or a set of QuestionInfo_record_Window goes on.
        /// </summary>
        public void start()
        {
            QuestionManager.Instance.MakeCurrentQuestion();
            Question question = QuestionManager.Instance.CurrentQuestion;
            SoundManager.PlaySound(SoundManager.SoundType.CoundDown);

            int n = 0;
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds((double)QuestionManager.Instance.Settings.Time / question.Numbers.Count);
            timer.Tick += (_sender, _e) =>
            {
                if (n < question.Numbers.Count)
                {
                    label_number.Content = question.Numbers[n++].ToString();
                    SoundManager.PlaySound(SoundManager.SoundType.Flash);
                    return;
                }
                timer.Stop();
                label_number.Content = "";

                // WriteHistory writes its date line when Count is 1 and numbers its entry
                // Display_Count + 1, so it comes between these.
                QuestionManager.Instance.IncrementCount();
                QuestionManager.Instance.AddAnswer(question.Answer);
                QuestionManager.Instance.WriteHistory();
                QuestionManager.Instance.IncrementDisplay_Count();
                finishQuestion();
            };
            timer.Start();
        }

        /// <summary>
        /// A set of QuestionInfo_record_Window goes on to its next row, at Enter or a click, or
        /// by itself after two seconds with autostart 1. Otherwise a new window of the owner's
        /// type takes over, and the owner and this window close.
        /// </summary>
        private void finishQuestion()
        {
            QuestionManager qm = QuestionManager.Instance;
            if (qm.Questiontype == 1 && qm.Questiontype_count < qm.Questiontype_num)
            {
                if (qm.autostart == 1)
                {
                    DispatcherTimer timer = new DispatcherTimer();
                    timer.Interval = new TimeSpan(0, 0, 2);
                    timer.Tick += (_sender, _e) =>
                    {
                        timer.Stop();
                        nextQuestion();
                    };
                    timer.Start();
                }
                else
                {
                    KeyDown += (_sender, e) =>
                    {
                        if (e.Key == Key.Return) nextQuestion();
                    };
                    MouseDown += (_sender, _e) => nextQuestion();
                }
                return;
            }
            qm.Questiontype = 0;

            ((BaseWindow)Owner).showNext((Window)Activator.CreateInstance(Owner.GetType()));
        }

        private void nextQuestion()
        {
            QuestionInfo_record_Window owner = (QuestionInfo_record_Window)Owner;
            QuestionManager.Instance.Questiontype_count++;
            Close();
            owner.start_question(QuestionManager.Instance.Questiontype_count);
        }

        /// <summary>
        /// 答えを確認する画面を表示する
        /// </summary>
        public void GoToAnswerView()
        {
            grid_wrapper.Children.Clear();
            grid_wrapper.Children.Add(new Views.AnswerView());
        }

        public static void Finish()
        {
            Instance.Close();
        }
    }
}
