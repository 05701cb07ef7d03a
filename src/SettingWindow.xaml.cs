/*
 * Offers the preset grade drills from 10級 to 十段, along with answer checking, count reset, exit and
 * navigation. A grade button calls SetQuestion, which only stores that grade's settings in fields.
 * It then calls DoQuestion, which copies those settings into QuestionManager.Instance and opens a
 * FlashWindow that starts the question. window_Loaded reads the competition names, passes them to
 * FlashWindow.Instance, and shows whichever answer and end buttons fit
 * QuestionManager.Instance.Count. Leaving for another window makes that window MainWindow once it
 * renders, and this one closes 500 ms later.
 */
#region 参照
using System;
using System.Linq;

using System.IO;              //ファイル読込み用
using System.Text.RegularExpressions; //文字読込…正規表現

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;

using System.Runtime.InteropServices;
#endregion

namespace FlashAnzanKyogi
{
    public partial class SettingWindow : BaseWindow
    {
        private const int MAX_NUMBER = 100;
        /// <summary>
        /// lvlNum through cnt hold the settings SetQuestion stores for DoQuestion, so SetQuestion
        /// must run first. lvlNum is 1–10 for 10級 to 1級 and 21–30 for 初段 to 十段.
        /// </summary>
        private int lvlNum;
        private String lvl;
        private QuestionSetting.DigitTypes digit;
        private int num;
        private Decimal tm;
        private int cnt;
        private bool isExamine;
        /// <summary>
        /// isSet turns true in SetQuestion and is cleared on each load; button_back_Click checks
        /// it.
        /// </summary>
        private bool isSet;

        /// <summary>
        /// SettingWindow
        /// </summary>
        public SettingWindow()
        {
            InitializeComponent();

            //IMEを無効化  
            System.Windows.Input.InputMethod.SetIsInputMethodEnabled(this, false);

            //フルスクリーン
            AdjustFullScreen(grid_wrapper);
        }

        /// <summary>
        /// 起動時に実行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void window_Loaded(object sender, RoutedEventArgs e)
        {
            // Each load clears the examine flag in QuestionManager and the chosen grade.
            QuestionManager.Instance.SetIsExamine(false);
            isSet = false;
            // Shows the next question's number, Display_Count + 1.
            label_count.Text = (QuestionManager.Instance.Display_Count + 1).ToString();

            // The folder is created if needed. The competition file is read only when it exists,
            // so otherwise both names stay empty.
            String path = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\" + "フラッシュ暗算ソフト";
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            String ini_path = path + @"\" + "setting_Competiton.ini";

            String name = "";
            String name2 = "";

            if (File.Exists(ini_path))
            {
                StreamReader sr = new StreamReader(ini_path);

                while (sr.Peek() != -1)
                {
                    // Lines are key:value pairs. Only name and name2 are kept, each as the text up
                    // to any second colon.
                    String[] tmp = sr.ReadLine().Split(':');
                    if (tmp[0] == "input")
                    {
                        int.Parse(tmp[1]);
                    }
                    else if (tmp[0] == "name")
                    {
                        name = tmp[1];
                    }
                    else if (tmp[0] == "name2")
                    {
                        name2 = tmp[1];
                    }

                }
                sr.Close();
            }

            if (QuestionManager.Instance.Count == 0)
            {
                //出題数が0だったら答えボタンを非表示にしておく
                button_answer.Visibility = Visibility.Hidden;
                // With Count at 0 there is nothing to check, so the answer button and the forced
                // end button are hidden.
                button_end_Compulsion.Visibility = Visibility.Hidden;
                button_end.Visibility = Visibility.Visible;
            }
            else
            {
                //出題数が１以上なので答え確認モード
                button_answer.Visibility = Visibility.Visible;
                // With unchecked answers, only the forced end button is shown, and it asks before
                // exiting.
                button_end_Compulsion.Visibility = Visibility.Visible;
                button_end.Visibility = Visibility.Hidden;
            }

            // The names go to the shared FlashWindow instance and to this window's labels.
            FlashWindow.Instance.SetCompetitionName(name);
            FlashWindow.Instance.SetCompetitionName2(name2);
            label_name.Content = name;
            label_name2.Content = name2;
        }

        /// <summary>
        /// 自由な問題を定義ボタン
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_free_style_Click(object sender, RoutedEventArgs e)
        {
            // 問題設定ウィンドウ起動
            QuestionInfoWindow nextWindow = new QuestionInfoWindow();

            // Opens QuestionInfoWindow and hands MainWindow to it once it renders; this window
            // closes 500 ms later.
            nextWindow.Activated += (_sender, _e) =>
            {
            };

            nextWindow.ContentRendered += (_sender, _e) =>
            {
                System.Windows.Application.Current.MainWindow = nextWindow;

                // 試験画面とこの画面の切り替えは、瞬時に行われるようにした
                System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();
                int WAIT = 500;
                timer.Interval = new TimeSpan(0, 0, 0, 0, WAIT);
                timer.Tick += (_s2, _e2) =>
                {
                    timer.Stop();
                    Close();

                };
                timer.Start();
            };

            nextWindow.Show();

        }

        #region 問題
        /// <summary>
        /// 10級
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_do_low_10_Click(object sender, RoutedEventArgs e)
        {
            // Each grade button clears the examine flag, stores its fixed settings and starts at
            // once. 10級 here is 1 digit, 4 terms and 4 seconds. The values for every grade match
            // the table in the record window's start_question, so changing one means changing
            // both.
            QuestionManager.Instance.SetIsExamine(false);
            SetQuestion(10, "10級", QuestionSetting.DigitTypes._1, 4, 4, 1, false);
            DoQuestion();
        }

        /// <summary>
        /// 9級
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_do_low_9_Click(object sender, RoutedEventArgs e)
        {
            QuestionManager.Instance.SetIsExamine(false);
            SetQuestion(9, "9級", QuestionSetting.DigitTypes._1, 5, 5, 1, false);
            DoQuestion();
        }

        /// <summary>
        /// 8級
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_do_low_8_Click(object sender, RoutedEventArgs e)
        {
            QuestionManager.Instance.SetIsExamine(false);
            SetQuestion(8, "8級", QuestionSetting.DigitTypes._1, 6, 6, 1, false);
            DoQuestion();
        }

        /// <summary>
        /// 7級
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_do_low_7_Click(object sender, RoutedEventArgs e)
        {
            QuestionManager.Instance.SetIsExamine(false);
            SetQuestion(7, "7級", QuestionSetting.DigitTypes._2, 3, 3, 1, false);
            DoQuestion();
        }

        /// <summary>
        /// 6級
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_do_low_6_Click(object sender, RoutedEventArgs e)
        {
            QuestionManager.Instance.SetIsExamine(false);
            SetQuestion(6, "6級", QuestionSetting.DigitTypes._2, 3, 3, 1, false);
            DoQuestion();
        }

        /// <summary>
        /// 5級
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_do_low_5_Click(object sender, RoutedEventArgs e)
        {
            QuestionManager.Instance.SetIsExamine(false);
            SetQuestion(5, "5級", QuestionSetting.DigitTypes._2, 4, 4, 1, false);
            DoQuestion();
        }

        /// <summary>
        /// 4級
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_do_low_4_Click(object sender, RoutedEventArgs e)
        {
            QuestionManager.Instance.SetIsExamine(false);
            SetQuestion(4, "4級", QuestionSetting.DigitTypes._2, 5, 5, 1, false);
            DoQuestion();
        }

        /// <summary>
        /// 3級
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_do_low_3_Click(object sender, RoutedEventArgs e)
        {
            QuestionManager.Instance.SetIsExamine(false);
            // 3級 is 2 digits and 6 terms in 5 seconds, with lvlNum 3.
            SetQuestion(3, "3級", QuestionSetting.DigitTypes._2, 6, 5, 1, false);
            DoQuestion();
        }

        /// <summary>
        /// 2級
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_do_low_2_Click(object sender, RoutedEventArgs e)
        {
            QuestionManager.Instance.SetIsExamine(false);
            SetQuestion(2, "2級", QuestionSetting.DigitTypes._2, 8, 7, 1, false);
            DoQuestion();
        }

        /// <summary>
        /// 1級
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_do_low_1_Click(object sender, RoutedEventArgs e)
        {
            QuestionManager.Instance.SetIsExamine(false);
            SetQuestion(1, "1級", QuestionSetting.DigitTypes._2, 10, 8, 1, false);
            DoQuestion();
        }

        /// <summary>
        /// 初段
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_do_hi_1_Click(object sender, RoutedEventArgs e)
        {
            QuestionManager.Instance.SetIsExamine(false);
            // Dan grades use lvlNum 21–30 with 3 digits; 初段 shows 4 terms in 4 seconds.
            SetQuestion(21, "初段", QuestionSetting.DigitTypes._3, 4, 4, 1, false);
            DoQuestion();
        }

        /// <summary>
        /// 弐
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_do_hi_2_Click(object sender, RoutedEventArgs e)
        {
            QuestionManager.Instance.SetIsExamine(false);
            SetQuestion(22, "弐段", QuestionSetting.DigitTypes._3, 5, 4, 1, false);
            DoQuestion();
        }

        /// <summary>
        /// 参
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_do_hi_3_Click(object sender, RoutedEventArgs e)
        {
            QuestionManager.Instance.SetIsExamine(false);
            SetQuestion(23, "参段", QuestionSetting.DigitTypes._3, 6, 4, 1, false);
            DoQuestion();
        }

        /// <summary>
        /// 四
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_do_hi_4_Click(object sender, RoutedEventArgs e)
        {
            QuestionManager.Instance.SetIsExamine(false);
            SetQuestion(24, "四段", QuestionSetting.DigitTypes._3, 7, 4, 1, false);
            DoQuestion();
        }

        /// <summary>
        /// 五
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_do_hi_5_Click(object sender, RoutedEventArgs e)
        {
            QuestionManager.Instance.SetIsExamine(false);
            SetQuestion(25, "五段", QuestionSetting.DigitTypes._3, 8, 4, 1, false);
            DoQuestion();
        }

        /// <summary>
        /// 六
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_do_hi_6_Click(object sender, RoutedEventArgs e)
        {
            QuestionManager.Instance.SetIsExamine(false);
            SetQuestion(26, "六段", QuestionSetting.DigitTypes._3, 9, 4, 1, false);
            DoQuestion();
        }

        /// <summary>
        /// 七段
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_do_hi_7_Click(object sender, RoutedEventArgs e)
        {
            QuestionManager.Instance.SetIsExamine(false);
            SetQuestion(27, "七段", QuestionSetting.DigitTypes._3, 10, 4, 1, false);
            DoQuestion();
        }

/// <summary>
/// 八段
/// </summary>
/// <param name="sender"></param>
/// <param name="e"></param>
        private void button_do_hi_8_Click(object sender, RoutedEventArgs e)
        {
            QuestionManager.Instance.SetIsExamine(false);
            SetQuestion(28, "八段", QuestionSetting.DigitTypes._3, 12, 4, 1, false);
            DoQuestion();
        }

        /// <summary>
        /// 九段
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_do_hi_9_Click(object sender, RoutedEventArgs e)
        {
            QuestionManager.Instance.SetIsExamine(false);
            SetQuestion(29, "九段", QuestionSetting.DigitTypes._3, 15, 4, 1, false);
            DoQuestion();
        }

        /// <summary>
        /// 十段
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_do_hi_10_Click(object sender, RoutedEventArgs e)
        {
            QuestionManager.Instance.SetIsExamine(false);
            SetQuestion(30, "十段", QuestionSetting.DigitTypes._3, 15, 3, 1, false);
            DoQuestion();
        }
        #endregion

        /// <summary>
        /// 問題情報の設定
        /// </summary>
        /// <param name="lvlNum">級情報の値</param>
        /// <param name="lvl">級情報の表記</param>
        /// <param name="digit">桁数情報</param>
        /// <param name="num">口数情報</param>
        /// <param name="tm">表示時間</param>
        /// <param name="cnt">問題数</param>
        /// <param name="isExamine">検査モードか</param>
        private void SetQuestion(int lvlNum, String lvl, QuestionSetting.DigitTypes digit, int num, decimal tm, int cnt, bool isExamine)
        {
            // Only stores the values; nothing is shown until DoQuestion runs.
            this.lvlNum = lvlNum;
            this.lvl = lvl;
            this.digit = digit;
            this.num = num;
            this.tm = tm;
            this.cnt = cnt;
            this.isExamine = isExamine;
            this.isSet = true;
        }

        /// <summary>
        /// もどるボタンが押された
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_back_Click(object sender, RoutedEventArgs e)
        {
            // Warns when no grade has been chosen since this window loaded.
            if (!isSet)
            {
                MessageBox.Show("問題が選択されていません。");
                return;

            }
        }

        /// <summary>
        /// 問題表示準備
        /// </summary>
        private void DoQuestion()
        {
            // Copies the stored settings into QuestionManager.Instance and starts a FlashWindow,
            // using the same steps as the record window's DoQuestion.
            QuestionManager.Instance.Level = lvlNum;
            QuestionManager.Instance.mainasusyutudai = 0;  //←安直


            if (13 <= lvlNum && lvlNum <= 20)
            {
                QuestionManager.Instance.Calculation_Type = false;   //←足し算引き算設定 trueが足し算
            }
            else
            {
                QuestionManager.Instance.Calculation_Type = true;
            }
            QuestionManager.Instance.Number_Balance = true;   //マイナスの数を数えるか
            // For the grades here, 10級 to 7級 (10 down to 7) give kuriagari 0, and 6級 and 5級 give
            // 2. 4級 to 1級 and every dan grade (21–30) give 1.
            if (7 <= lvlNum && lvlNum <= 20)
            {
                QuestionManager.Instance.kuriagari = 0;  //繰り上がり 設定なし
            }
            else if (5 <= lvlNum && lvlNum <= 6)
            {
                QuestionManager.Instance.kuriagari = 2; //繰り上がり　禁止
            }
            else
            {
                QuestionManager.Instance.kuriagari = 1; //繰り上がり　必須
            }
            QuestionManager.Instance.kutisu = num;
            //口数コード終わり

            for (int i = 1; i <= 20; i++)
            {
                // ketasu entries 1 to 20 all get the digit count; for example, DigitTypes._2 gives
                // 2.
                QuestionManager.Instance.ketasu[i] = int.Parse(digit.ToString().Replace("_", ""));
            }

            // The FlashWindow is created before QuestionManager.Settings is filled; Show and start
            // follow afterwards.
            FlashWindow nextWindow = new FlashWindow();
            QuestionSetting qs = new QuestionSetting();
            qs.level = this.lvl;
            qs.DigitType = this.digit;
            qs.Number = this.num;
            qs.Time = this.tm;
            qs.NumberOfQuestions = this.cnt;
            QuestionManager.Instance.Settings = qs;

            // Owner はダイアログを最前面にする。
            nextWindow.Owner = this;
            nextWindow.Show();
            nextWindow.start();
        }

        /// <summary>
        /// 暗算ソフトを終了する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_end_Click(object sender, RoutedEventArgs e)
        {
            // Exit is refused while Count is above 0, the state the message reports as unchecked
            // answers.
            if (0 < QuestionManager.Instance.Count)
            {
                MessageBox.Show("答えを確認していない問題があります\n答えを確認してから終了してください");
                return;
            }
            processExit();
        }

        /// <summary>
        /// トップに戻るボタンが押された
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_top_Click(object sender, RoutedEventArgs e)
        {
            // インスタンスが生成されていなければ生成する
            if (FlashWindow.Instance == null)
            {
                new FlashWindow();
            }

            // StartupWindow becomes MainWindow after it renders, and this window closes 500 ms
            // later.
            StartupWindow NextWindow = new StartupWindow();

            NextWindow.ContentRendered += (_sender, _e) =>
            {
                System.Windows.Application.Current.MainWindow = NextWindow;

                // 試験画面とこの画面の切り替えは、瞬時に行われるようにした
                System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();
                int WAIT = 500;
                timer.Interval = new TimeSpan(0, 0, 0, 0, WAIT);
                timer.Tick += (_s2, _e2) =>
                {
                    timer.Stop();
                    Close();

                };
                timer.Start();

            };

            NextWindow.Show();
        }
        #region 暗算検査・暗算検査タイトル
        /// <summary>
        /// 暗算ソフトを終了する(あんざんけんさがじっしちゅう)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_end_Click_Compulsion(object sender, RoutedEventArgs e)
        {
            // With unchecked answers, it exits only after OK; Cancel keeps this window open.
            if (0 < QuestionManager.Instance.Count)
            {
                if (MessageBox.Show("答えを確認していない問題があります。\n本当にソフトを終了しますか？",
                "終了確認",
                MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                {
                    processExit();
                }
                // return keeps the window open after Cancel and skips the exit below.
                return;
            }
            processExit();
        }


        /// <summary>
        /// 暗算検査
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_answer_Click(object sender, RoutedEventArgs e)
        {
            // Opens a FlashWindow and moves FlashWindow.Instance to its answer view.
            FlashWindow next_windows = new FlashWindow();
            next_windows.Show();
            FlashWindow.Instance.GoToAnswerView();
        }
        #endregion




        /// <summary>
        /// Resets answers, question count and shown count after confirmation: two OKs with
        /// unchecked answers, one otherwise. Cancelling the first prompt returns; every other path
        /// refreshes the label to Display_Count + 1.
        /// </summary>
        private void button_count_reset_Click(object sender, RoutedEventArgs e)
        {
            if (0 < QuestionManager.Instance.Count)
            {
                if (MessageBox.Show("答えを確認していない問題があります。\n本当に出題数をリセットしますか？",
                "終了確認",
                MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                {
                    if (MessageBox.Show("出題数のカウントをリセットしますか？",
"リセット確認", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                    {
                        QuestionManager.Instance.ResetAnswers();
                        QuestionManager.Instance.ResetCount();
                        QuestionManager.Instance.ResetDisplay_Count();
                        FlashWindow.Instance.Setdiplay_answer_count(0);
                        //出題数が0だったら答えボタンを非表示にしておく
                        button_answer.Visibility = Visibility.Hidden;
                        // After the reset Count is 0, so the buttons return to the state
                        // window_Loaded sets for zero.
                        button_end.Visibility = Visibility.Visible;
                        button_end_Compulsion.Visibility = Visibility.Hidden;
                        MessageBox.Show("問題数のカウントをリセットしました");
                    }
                }
                else
                {
                    return;
                }
            }
            else
            {
                if (MessageBox.Show("出題数のカウントをリセットしますか？",
"リセット確認", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                {
                    // In this branch Count is already 0, so the buttons are left unchanged.
                    QuestionManager.Instance.ResetAnswers();
                    QuestionManager.Instance.ResetCount();
                    // 入力した答えの出題数WindowのCountの値をゼロにリセットする
                    QuestionManager.Instance.ResetDisplay_Count();
                    FlashWindow.Instance.Setdiplay_answer_count(0);
                    MessageBox.Show("問題数のカウントをリセットしました");
                }
            }
            label_count.Text = (QuestionManager.Instance.Display_Count + 1).ToString();
        }


    }
}
