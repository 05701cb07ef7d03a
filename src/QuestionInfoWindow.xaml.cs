/*
 * Lets the user pick a digit count, a number of terms and a time in seconds, then starts a
 * free-practice question in a new FlashWindow through DoQuestion. On load it restores the last
 * choices from QuestionManager.Instance.Settings and clears all counters once 50 or more questions
 * have been shown. It also reads two competition names from an ini file in the Documents folder
 * and passes them to FlashWindow.Instance. State is shared through the QuestionManager.Instance
 * and FlashWindow.Instance singletons: QuestionManager.Instance.Count decides which end buttons
 * are visible and whether leaving needs a confirmation. Moving to SettingWindow or StartupWindow
 * closes this window 500 ms after the new window has rendered.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System;
using System.Text.RegularExpressions;
using System.IO;

namespace FlashAnzanKyogi {
    /// <summary>
    /// QuestionInfoWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class QuestionInfoWindow : BaseWindow {

        // constructor
        public QuestionInfoWindow() {
            InitializeComponent();
            // grid_wrapper is assigned inside InitializeComponent, so this call has to come after
            // it.
            this.AdjustFullScreen(this.grid_wrapper);
        }

        private void onLoaded(object sender, RoutedEventArgs e)
        {
            // Only 1 to 5 digits are offered, although ChgStrToDigit also maps "6" to "10".
            for (int i=1;i<=5;i++)
            {
                this.combo_keta.Items.Add(i.ToString());
            }
            // The 1 to 30 range for the number of terms matches the 30 slots of ketasu that
            // DoQuestion fills.
            for (int i = 1; i <= 30; i++)
            {
                this.combo_kuti.Items.Add(i.ToString());
            }

            // Cleared first so the box stays empty when there are no saved settings, and
            // button_start_Click then rejects the empty value.
            this.textbox_byou.Text = "";

            // At 50 shown questions the session starts over: answers, the unchecked count, the
            // shown count and FlashWindow's saved count are all cleared, so the label below reads
            // 1.
            if (50 <= QuestionManager.Instance.Display_Count)
            {
                QuestionManager.Instance.ResetAnswers();
                QuestionManager.Instance.ResetCount();

                //問題数保存変数の初期化
                QuestionManager.Instance.ResetDisplay_Count();
                FlashWindow.Instance.Setdiplay_answer_count(0);
            }
            //出題数の表示
            this.label_count.Text = (QuestionManager.Instance.Display_Count+1).ToString();


            // 終了ボタンの表示切替
            if (QuestionManager.Instance.Count == 0)
            {
                // A non-zero Count means some questions' answers are still unchecked. In that case
                // the answer and forced-end buttons are shown, and the plain end button is shown
                // only when nothing is pending.
                this.button_answer.Visibility = System.Windows.Visibility.Hidden;
                this.button_end_Compulsion.Visibility = System.Windows.Visibility.Hidden;
                this.button_end.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                this.button_answer.Visibility = System.Windows.Visibility.Visible;
                this.button_end_Compulsion.Visibility = System.Windows.Visibility.Visible;
                this.button_end.Visibility = System.Windows.Visibility.Hidden;
            }

            var setting = QuestionManager.Instance.Settings;
            if (setting != null)
            {
                // Enum names look like "_3". Removing the underscore gives "3", which is the text
                // used by the combo items, the reverse of ChgStrToDigit.
                var strDig = setting.DigitType.ToString();
                this.combo_keta.Text = strDig.Replace("_", "");
                this.combo_kuti.Text = "" + setting.Number;
                this.textbox_byou.Text = setting.TimeString;
            }

            //設定値の取得
            // Personal resolves to the user's Documents folder. The folder is created on first
            // run, so later writes to it have a place to go.
            var strDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\" + "フラッシュ暗算ソフト";
            if (!Directory.Exists(strDirectory))
            {
                Directory.CreateDirectory(strDirectory);    // 指定したパスにフォルダを作成する
            }
            // Each line of this file is read as key:value split on ':'. A value therefore ends at
            // its second colon, and if a key appears twice the later line wins.
            var path = strDirectory + "\\" + @"setting_Competiton.ini";

            string strName = "";
            string strName2 = "";

            if (System.IO.File.Exists(path))
            {
                StreamReader sr = new StreamReader(path);
                while (sr.Peek() != -1)
                {
                    string[] strData;

                    // ファイルからデータを読み込みます
                    strData = sr.ReadLine().Split(':');

                    if (strData[0] == "input")
                    {
                        int.Parse(strData[1]);
                    }
                    else if (strData[0] == "name")
                    {
                        strName = strData[1];
                    }
                    else if (strData[0] == "name2")
                    {
                        strName2 = strData[1];
                    }
                }
                sr.Close();
            }

            // Both names stay empty strings when the file is missing or the keys are absent, so
            // FlashWindow always gets a value.
            FlashWindow.Instance.SetCompetitionName(strName);
            FlashWindow.Instance.SetCompetitionName2(strName2);

            this.label_name.Content = strName;
            this.label_name2.Content = strName2;
        }




        /// <summary>
        /// With unchecked answers, two confirmations are needed. Cancelling the first one returns
        /// at once. Cancelling the second skips the reset but still falls through to the label
        /// update at the end.
        /// </summary>
        private void button_count_reset_Click(object sender, RoutedEventArgs e)
        {
            if (0 < QuestionManager.Instance.Count)
            {
                if (MessageBox.Show("答えを確認していない問題があります。\n本当に出題数をリセットしますか？",
                "終了確認", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                {
                    if (MessageBox.Show("出題数のカウントをリセットしますか？",
                        "リセット確認", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                    {
                        //スライド表示変数・出題数表示変数の初期化
                        QuestionManager.Instance.ResetAnswers();
                        QuestionManager.Instance.ResetCount();

                        //問題数保存変数の初期化
                        QuestionManager.Instance.ResetDisplay_Count();
                        FlashWindow.Instance.Setdiplay_answer_count(0);

                        // 終了ボタンの表示切替
                        this.button_answer.Visibility = System.Windows.Visibility.Hidden;
                        this.button_end.Visibility = System.Windows.Visibility.Visible;
                        this.button_end_Compulsion.Visibility = System.Windows.Visibility.Hidden;


                        MessageBox.Show("問題数のカウントをリセットしました");

                    }
                }
                else
                {
                    // This early return is the only path that skips the label refresh below.
                    return;
                }
            }
            else
            {
                if (MessageBox.Show("出題数のカウントをリセットしますか？",
                                        "リセット確認", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                {
                    //スライド表示変数・出題数表示変数の初期化
                    QuestionManager.Instance.ResetAnswers();
                    QuestionManager.Instance.ResetCount();

                    //問題数保存変数の初期化
                    QuestionManager.Instance.ResetDisplay_Count();
                    FlashWindow.Instance.Setdiplay_answer_count(0);

                    MessageBox.Show("問題数のカウントをリセットしました");

                }
            }
            // After a reset Display_Count is zero, so the label shows 1, the number of the next
            // question.
            this.label_count.Text = (QuestionManager.Instance.Display_Count+1).ToString();
        }


        private void button_select_Click(object sender, RoutedEventArgs e)
        {
            // The Activated handler does nothing. The real work is in ContentRendered, which runs
            // after the new window has drawn.
            SettingWindow window = new SettingWindow();
            window.Activated += (_sender, _e) => { return; };
            window.ContentRendered += (_sender, _e) =>
            {
                // The new window becomes the application's MainWindow before this one closes.
                System.Windows.Application.Current.MainWindow = window;

                // 500ミリ秒タイマーイベント
                System.Windows.Threading.DispatcherTimer timer
                    = new System.Windows.Threading.DispatcherTimer();
                int nTime = 500;
                // 0 days, 0 h, 0 min, 0 s and 500 ms, a half-second delay. The timer stops itself
                // in Tick, so Close runs only once.
                timer.Interval = new System.TimeSpan(0, 0, 0, 0, nTime);
                timer.Tick += (_s2, _e2) =>
                {
                    // タイマーを停止
                    timer.Stop();

                    this.Close();
                    return;
                };

                timer.Start();

                return;
            };
            window.Show();
        }

        private void button_start_Click(object sender, RoutedEventArgs e)
        {
            // The checks run in order: an empty digit count, an empty term count, empty seconds,
            // the literal "0", any value that parses to zero such as "0.00", non-numeric text such
            // as ".", and then values above 30.
            if (this.combo_keta.Text == "")
            {
                MessageBox.Show("桁数が設定されていません。");
                return;
            }
            if (this.combo_kuti.Text == "")
            {
                MessageBox.Show("口数が設定されていません。");
                return;
            }
            if (this.textbox_byou.Text == "")
            {
                MessageBox.Show("秒数が設定されていません。");
                return;
            }
            else if (this.textbox_byou.Text == "0")
            {
                MessageBox.Show("秒数は0.01～30.00までの値を設定してください。");
                return;
            }

            double time_max = 0;
            if (double.TryParse(this.textbox_byou.Text, out time_max)
                && time_max==0)
            {
                MessageBox.Show("秒数は0.01～30.00までの値を設定してください。");
                return;
            }

            double number;
            if (!(double.TryParse(this.textbox_byou.Text, out number)))
            {
                MessageBox.Show("数値を入力してください");
                return;
            }

            // This Parse cannot throw because TryParse on the same text has just succeeded.
            if (30 < double.Parse(this.textbox_byou.Text))
            {
                MessageBox.Show("最大値は30秒です");
                return;
            }

            // For example, combo values "3" and "10" and seconds "1.5" start level 0 "自由出題" with
            // DigitTypes._3, 10 terms, 1.5 s and a count of 1. Level 0 falls in DoQuestion's
            // default branches.
            DoQuestion(0, "自由出題", ChgStrToDigit(this.combo_keta.Text), int.Parse(this.combo_kuti.Text), decimal.Parse(this.textbox_byou.Text),1);
        }

        private void button_end_Click(object sender, RoutedEventArgs e)
        {
            ///終了ボタンクリック処理

            if (0 < QuestionManager.Instance.Count)
            {
                System.Windows.MessageBox.Show("答えを確認していない問題があります\n答えを確認してから終了してください");
                return;
            }

            processExit();
        }

        private void button_top_Click(object sender, RoutedEventArgs e)
        {
            //まだ答え見てない問題がある場合
            if (0 < QuestionManager.Instance.Count)
            {
                var result = MessageBox.Show("答えを確認していない問題があります。\n" +
                    "トップページへ戻ると問題と答えがリセットされます\n" +
                    "本当にトップページへ戻りますか？",
                "終了確認", MessageBoxButton.OKCancel, MessageBoxImage.Question);

                // The box offers only OK and Cancel, so OK is the only result that continues.
                if(result == MessageBoxResult.No||result==MessageBoxResult.Cancel)
                {
                    return;
                }else if(result == MessageBoxResult.OK || result == MessageBoxResult.Yes)
                {
                    //答え出てない問題をリセットする時に出題数も０にならないように出題数データ保存
                    FlashWindow.Instance.Setdiplay_answer_count(QuestionManager.Instance.Display_Count);
                }
            }


            if (FlashWindow.Instance == null)
            {
                new FlashWindow();
            }



            // Same hand-over as button_select_Click: StartupWindow becomes MainWindow once
            // rendered, and this window closes 500 ms later.
            StartupWindow window = new StartupWindow();
            window.ContentRendered += (_sender, _e) =>
            {
                System.Windows.Application.Current.MainWindow = window;

                // 500ミリ秒タイマーイベント
                System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();
                int nTime = 500;
                timer.Interval = new System.TimeSpan(0, 0, 0, 0, nTime);
                timer.Tick += (_s2, _e2) =>
                {
                    // タイマーを停止
                    timer.Stop();

                    this.Close();
                    return;
                };

                timer.Start();

                return;
            };
            window.Show();
        }

        private void button_end_Click_Compulsion(object sender, RoutedEventArgs e)
        {
            // A confirmation is asked only when answers are unchecked. Otherwise processExit runs
            // straight away.
            if(0 < QuestionManager.Instance.Count)
            {
                if (System.Windows.MessageBox.Show("答えを確認していない問題があります。\n" +
                        "本当にソフトを終了しますか？",
                        "終了確認", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                {
                    processExit();
                }
                else
                {
                    return;
                }


            }
            else
            {
                processExit();
            }
        }



        //問題を答えるウィンドウ起動処理
        private void Button_answer(object sender, RoutedEventArgs e)
        {
            // 問題ウィンドウ起動
            FlashWindow window = new FlashWindow();
            // The answer view is opened through FlashWindow.Instance, not through the local window
            // variable.
            window.Show();



            // 問題一覧を表示
            FlashWindow.Instance.GoToAnswerView();

            return;

        }








        #region 押したボタンによって処理を行う

        //押したボタンによって処理
        private QuestionSetting.DigitTypes ChgStrToDigit( string digitStr ) {
            // Any text not listed here, including "1" and an empty string, maps to _1. For
            // example, "4" gives _4.
            if ( digitStr == "2" ) {
                return QuestionSetting.DigitTypes._2;
            } else if ( digitStr == "3" ) {
                return QuestionSetting.DigitTypes._3;
            } else if ( digitStr == "4" ) {
                return QuestionSetting.DigitTypes._4;
            } else if ( digitStr == "5" ) {
                return QuestionSetting.DigitTypes._5;
            } else if ( digitStr == "6" ) {
                return QuestionSetting.DigitTypes._6;
            } else if ( digitStr == "7" ) {
                return QuestionSetting.DigitTypes._7;
            } else if ( digitStr == "8" ) {
                return QuestionSetting.DigitTypes._8;
            } else if ( digitStr == "9" ) {
                return QuestionSetting.DigitTypes._9;
            } else if ( digitStr == "10" ) {
                return QuestionSetting.DigitTypes._10;
            } else {
                return QuestionSetting.DigitTypes._1;
            }
        }


        /*
            出題するための条件設定.
            lvlNum: レベル番号
            lvl: レベル名
            digit: 桁数
            num: 口数
            tm:  秒数
            cnt: 出題数
        */
        private void DoQuestion( int lvlNum, string lvl, QuestionSetting.DigitTypes digit, int num, decimal tm, int cnt) 
        {
            // 条件の記憶
            QuestionManager.Instance.Level = lvlNum;

            // lvlNum picks the mode. 13 to 20 turns Calculation_Type off. kuriagari is 0 for 7 to
            // 20, 2 for 5 and 6, and 1 for everything else, including the 0 passed by
            // button_start_Click.
            QuestionManager.Instance.mainasusyutudai = 0;
            //スライドを使用した出題
            if (13 <= lvlNum && lvlNum <= 20)
            {
                QuestionManager.Instance.Calculation_Type = false;
                QuestionManager.Instance.Number_Balance = true;
            }
            else
            {
                QuestionManager.Instance.Calculation_Type = true;
                QuestionManager.Instance.Number_Balance = true;
            }
            if (7 <= lvlNum && lvlNum <= 20)
            {
                QuestionManager.Instance.kuriagari = 0;
            }
            else if (5 <= lvlNum && lvlNum <= 6)
            {
                QuestionManager.Instance.kuriagari = 2;
            }
            else
            {
                QuestionManager.Instance.kuriagari = 1;
            }
            QuestionManager.Instance.kutisu = num;
            for (int i = 1; i <= 30; i++)
            {
                // Every one of the 30 term slots gets the same digit count, however few terms are
                // used. For _3, "_3" becomes "3", which parses to 3. Index 0 is not written.
                QuestionManager.Instance.ketasu[i] = int.Parse(digit.ToString().Replace("_", ""));
            }

            // 出題
            FlashWindow window = new FlashWindow();

            // 出題に使う情報を記録する
            {
                // Storing the settings here lets onLoaded restore them the next time this window
                // opens.
                QuestionSetting setting = new QuestionSetting();
                setting.level = lvl;
                setting.DigitType = digit;
                setting.Number = num;
                setting.Time = tm;
                setting.NumberOfQuestions = cnt;
                QuestionManager.Instance.Settings = setting;
            }

            //親ウィンドウとして設定
            window.Owner = this;
            window.Show();

            //スタートボタンを押したら出題
            window.start();
        }
        #endregion


        #region 秒数の入力制限

        //「秒数」へのキー入力（制限）
        private void uxMynumber_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            //Default==>  e.Handled = false にすると入力を受け付ける。     
            //            e.Handled = true  にすると入力を受け付けない。   
            //            （※この場合は入力制限）                         

            //6文字まで

            if (6 <= this.textbox_byou.Text.Length)
            {
                // This limit counts the existing text, so one more character can still make the
                // text six long.
                e.Handled = true;
                return;
            }

            //初期値(入力制限なし)
            bool isValid = false;

            // 0～9、. 以外の文字を判定する正規表現
            Regex rg = new Regex(@"[^0-9.]+");

            // 入力後のテキストボックスの文字列
            string str = textbox_byou.Text + e.Text;

            //テキストボックスへ該当の文字列（c）が入力されていたら→マッチ
            isValid = rg.IsMatch(str);


            if (isValid == false)
            {
                // The first regex has already rejected anything other than digits and dots. This
                // pattern then allows only digits, an optional dot and up to two decimals. For
                // example, "12.34" passes and "12.345" is rejected. The new text is always tested
                // as if it were appended at the end.
                Regex rg2 = new Regex(@"^[0-9]+$|^[0-9]+[.]$|^[0-9]+.[0-9]$|^[0-9]+.[0-9][0-9]$");

                if (rg2.IsMatch(str))
                {
                    isValid = false;
                }
                else
                {
                    isValid = true;
                }

            }

            if (isValid == false)
            {
                double time = 0;
                // Values above 30 are rejected. For example, "3" followed by "1" gives "31", which
                // is refused.
                if (double.TryParse(str, out time) && 30 < time)
                {
                    isValid = true;
                }
            }

            if (isValid == false )
            {
                // "30." parses to exactly 30, so the check above lets it through. Blocking it here
                // keeps decimals from being added after 30.
                if (str == "30.")
                {
                    isValid = true;
                }
            }


            //falseの時入力が可能。trueの時入力を受け付けない
            e.Handled = isValid;

            return;

        }


        #endregion













        //問題ウィンドウの表示
        private void button_show_Click(object sender, RoutedEventArgs e)
        {
            //ボタンを無効化
            (sender as Button).IsEnabled = false;

            // 問題一覧を表示
            FlashWindow.Instance.GoToAnswerView();

            return;
        }

 
        //秒数の空白を消す
        private void lock_space(object sender, TextChangedEventArgs e)
        {
            // Spaces are removed every time the text changes, because they would otherwise stay in
            // the seconds box.
            textbox_byou.Text = textbox_byou.Text.Replace(" ", "");
        }
    }
}
