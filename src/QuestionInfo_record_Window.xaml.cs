/*
 * Keeps up to ten named competition sets, each holding up to 30 questions, and runs one set as a
 * session. The constructor reads No1.ini to No10.ini into
 * QuestionManager.Instance.mondai_setting[set, row, column] and creates any missing file empty.
 * onLoaded then builds the 30 question rows in code and fills them from set 1. Each row holds
 * either typed digits, terms and seconds, or a grade in a combo box; double-clicking the row's
 * label swaps between them. Saving validates the rows and rewrites the chosen file and
 * mondai_setting. Starting copies the rows into mondai_setting_use and asks the first one through
 * DoQuestion, which configures QuestionManager and opens a FlashWindow.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Windows.Threading;
using NAudio.Wave;
using System.Management;
using System.Runtime.InteropServices;

namespace FlashAnzanKyogi
{
    /// <summary>
    /// QuestionInfo_record_Window.xaml の相互作用ロジック
    /// </summary>
    public partial class QuestionInfo_record_Window : BaseWindow
    {
        /// <summary>
        /// Path of the set file being read or written. The constructor leaves it on No10.ini, and
        /// button_save_Click sets it again before using it.
        /// </summary>
        string filePath = "";
        /// <summary>
        /// Grade names in combo-box index order: index 0 is blank for no grade, 1 is 10級 and 20 is
        /// 十段. This is the same order as the per-row combo items and the set_level table.
        /// </summary>
        List<string> list_level = new List<string>
        {
        "","10級" ,"9級", "8級", "7級", "6級", "5級" ,"4級", "3級", "2級", "1級", "初段", "弐段", "参段" ,"四段", "五段", "六段", "七段", "八段", "九段", "十段",
        };

        /// <summary>
        /// Folder for the ten set files, under the user's Documents folder. CreateDirectory in the
        /// constructor also creates the parent フラッシュ暗算ソフト folder when needed.
        /// </summary>
        string dirPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\フラッシュ暗算ソフト\\kyogi_setting";

        /// <summary>
        /// 設定画面を初期化する
        /// </summary>
        public QuestionInfo_record_Window()
        {
            this.InitializeComponent();
            AdjustFullScreen(grid_wrapper);


            // The folder must exist before files are checked or created below, or the StreamWriter
            // for a missing set would fail.
            if (!Directory.Exists(dirPath))
            {
                Directory.CreateDirectory(dirPath);
            }

            // Set numbers run 1 to 10 and index the first dimension of mondai_setting. combo_list
            // item k (0-based) is set k+1.
            for (int i = 1; i <= 10; i++)
            {
                // For example, i = 3 gives ...\kyogi_setting\No3.ini.
                filePath = dirPath + "\\No" + i.ToString() + ".ini";
                ComboBoxItem cbi = new ComboBoxItem();
                // The item shows the set number until a filename line in its file replaces it.
                cbi.Content = i.ToString();
                //ファイルが存在しているなら、FileStreamのインスタンスを生成(ファイルが存在しているときのみ生成できる)
                if (File.Exists(filePath))
                {
                    // Each line is either the filename line or a data row stored as row j of set
                    // i.
                    StreamReader r = new StreamReader(filePath);
                    // j counts lines from 0, so with the filename line first, data lines land in
                    // rows 1 upward. For example, the lines "filename:A", "1,3,4.00," and ",,,8"
                    // give row 1 = 1, 3, 4.00 with an empty column 4, and row 2 = three empty
                    // columns with column 4 = 8.
                    int j = -1;
                    while (r.Peek() != -1)
                    {
                        j++;
                        string lineStr = r.ReadLine();
                        // Only the text between the first and second colon is kept as the set
                        // name.
                        string[] values = lineStr.Split(':');
                        if (values[0] == "filename")
                        {
                            // Row 0, column 0 holds the set's name; Combo_list_SelectionChanged
                            // reads it back into the title box.
                            QuestionManager.Instance.mondai_setting[i, 0, 0] = values[1];
                            cbi.Content = values[1];
                            continue;
                        }
                        // Typed rows are saved as digits,terms,seconds, and grade rows as three
                        // empty fields followed by the grade index, so both split into four
                        // fields.
                        string[] values2 = lineStr.Split(',');
                        if (values2[0] != null && values2[1] != null && values2[2] != null)
                        {
                            QuestionManager.Instance.mondai_setting[i, j, 1] = values2[0];
                            QuestionManager.Instance.mondai_setting[i, j, 2] = values2[1];
                            QuestionManager.Instance.mondai_setting[i, j, 3] = values2[2];
                            // Column 4 is the grade index text for a grade row and empty for a
                            // typed row. A line with only three fields leaves it null. Both empty
                            // and null fail the later TryParse, which marks the row as typed.
                            if (values2.Length > 3)
                            {
                                QuestionManager.Instance.mondai_setting[i, j, 4] = values2[3];
                            }
                            else
                            {
                                QuestionManager.Instance.mondai_setting[i, j, 4] = null;
                            }
                        }
                    }
                    r.Close();
                }
                else
                {
                    // A missing set file is created empty, as UTF-8 without a byte-order mark,
                    // because button_save_Click writes only to a file that already exists.
                    Encoding enc = new UTF8Encoding(false);
                    StreamWriter sw = new StreamWriter(filePath, false, enc);
                    sw.Write("");
                    sw.Close();
                }
                // Items are added in set order, so SelectedIndex + 1 is the set number everywhere
                // below.
                combo_list.Items.Add(cbi);
            }
            // Enter moves focus along the row's boxes and on to the next row, as
            // Enter_key_next_control decides.
            this.KeyDown += new KeyEventHandler((sender, e) =>
            {
                if (e.Key != Key.Return)
                    return;
                Enter_key_next_control();
            });
        }

        /// <summary>
        /// Builds the 30 rows of controls, loads set 1 into them, clears the question count once it
        /// has passed 49, and shows the competition names. Every control is named and registered,
        /// so the handlers can reach it through FindName("combo_" + n) and the like.
        /// </summary>
        private void onLoaded(object sender, RoutedEventArgs e)
        {
            // Shows the number of the next question; for example, Display_Count 4 shows 5.
            label_count.Text = (QuestionManager.Instance.Display_Count + 1).ToString();
            // AnswerView reads CurrentQuestion, so 答え stays hidden until a question is asked.
            if (QuestionManager.Instance.Count == 0)
            {
                button_answer.Visibility = Visibility.Hidden;
            }
            // Starts on the first auto-start choice; button_start_Click copies the index into
            // QuestionManager.Instance.autostart.
            combo_auto_start.SelectedIndex = 0;
            // paren gives row i the tab stops 3i-2, 3i-1 and 3i for its digit, term and seconds
            // boxes. For example, row 2 gets 4, 5 and 6, so Tab walks across a row and then down.
            int paren = 0;
            for (int i = 1; i <= 30; i++)
            {
                System.Windows.Controls.Label l = new System.Windows.Controls.Label();
                l.Name = "num_" + i.ToString();
                l.Content = i.ToString() + "問目";
                l.Height = 30; l.Width = 65;
                l.FontSize = 18;
                l.Foreground = new SolidColorBrush(Colors.White);
                // The right margin picks the column (rows 1–10, 11–20 or 21–30). The bottom margin
                // 250 - r*95, where r is the row within its column, steps the rows down; for
                // example, i = 13 gives r = 3 and a bottom margin of -35.
                if (i <= 10) { l.Margin = new Thickness(0, 0, 865, 250 - i*95); }
                if (11 <= i && i <= 20) { l.Margin = new Thickness(0, 0, 250, 250 - (i-10) * 95); }
                if (21 <= i && i <= 30) { l.Margin = new Thickness(0, 0, -360, 250 - (i-20) * 95); }
                // Double-clicking the label swaps the row between typed and grade mode;
                // Button_Click reads the row number from this label's name.
                l.MouseDoubleClick += Button_Click;
                grid_wrapper.Children.Add(l);
                // Setting Name in code does not register it, so RegisterName is what lets FindName
                // locate each control later.
                grid_wrapper.RegisterName(l.Name, l);

                System.Windows.Controls.ComboBox c = new System.Windows.Controls.ComboBox();
                c.Name = "combo_" + i.ToString();
                c.Height = 30; c.Width = 100;
                c.FontSize = 18;
                // The combo uses the same margins as the term box, so a row shows one or the other
                // through Visibility.
                if (i <= 10) { c.Margin = new Thickness(0, 0, 580, 250 - i * 95); }
                if (11 <= i && i <= 20) { c.Margin = new Thickness(0, 0, -30, 250 - (i - 10) * 95); }
                if (21 <= i && i <= 30) { c.Margin = new Thickness(0, 0, -660, 250 - (i - 20) * 95); }
                // The index order matches list_level and set_level. Index 0 is the blank choice,
                // which saving and starting skip.
                string[] listItem = { "", "10級", "9級", "8級", "7級", "6級", "5級", "4級", "3級", "2級", "1級", "初段", "弐段", "参段", "四段", "五段", "六段", "七段", "八段", "九段", "十段" };
                c.ItemsSource = listItem;
                // Index 10 is 1級, the grade a row shows when it is switched to grade mode without
                // a stored grade.
                c.SelectedIndex = 10;
                // Rows start in typed mode; the second loop below switches any row whose stored
                // column 4 is a number above 0.
                c.Visibility = Visibility.Hidden;
                grid_wrapper.Children.Add(c);
                grid_wrapper.RegisterName(c.Name, c);

                System.Windows.Controls.TextBox t1 = new System.Windows.Controls.TextBox();
                t1.Name = "keta_" + i.ToString();
                // Text comes from set 1, the set that combo_list selects below; a null entry
                // leaves the box empty.
                if (QuestionManager.Instance.mondai_setting[1, i, 1] != null)
                {
                    t1.Text = QuestionManager.Instance.mondai_setting[1,i,1];
                }
                t1.Height = 30; t1.Width = 60;
                t1.FontSize = 18;
                paren++;
                t1.TabIndex = paren;
                t1.TextAlignment = TextAlignment.Center;
                if (i <= 10) { t1.Margin = new Thickness(0, 0, 730, 250 - i * 95); }
                if (11 <= i && i <= 20) { t1.Margin = new Thickness(0, 0, 115, 250 - (i - 10) * 95); }
                if (21 <= i && i <= 30) { t1.Margin = new Thickness(0, 0, -510, 250 - (i - 20) * 95); }
                grid_wrapper.Children.Add(t1);
                grid_wrapper.RegisterName(t1.Name, t1);

                System.Windows.Controls.TextBox t2 = new System.Windows.Controls.TextBox();
                t2.Name = "kuti_" + i.ToString();
                if (QuestionManager.Instance.mondai_setting[1, i, 2] != null)
                {
                    t2.Text = QuestionManager.Instance.mondai_setting[1, i, 2];
                }
                t2.Height = 30; t2.Width = 60;
                t2.FontSize = 18; t2.TextAlignment = TextAlignment.Center;
                if (i <= 10) { t2.Margin = new Thickness(0, 0, 580, 250 - i * 95); }
                if (11 <= i && i <= 20) { t2.Margin = new Thickness(0, 0, -30, 250 - (i - 10) * 95); }
                if (21 <= i && i <= 30) { t2.Margin = new Thickness(0, 0, -660, 250 - (i - 20) * 95); }
                paren++;
                t2.TabIndex = paren;
                grid_wrapper.Children.Add(t2);
                grid_wrapper.RegisterName(t2.Name, t2);

                System.Windows.Controls.TextBox t3 = new System.Windows.Controls.TextBox();
                t3.Name = "time_" + i.ToString();
                if (QuestionManager.Instance.mondai_setting[1, i, 3] != null)
                {
                    t3.Text = QuestionManager.Instance.mondai_setting[1, i, 3];
                }
                t3.Height = 30; t3.Width = 60;
                t3.FontSize = 18; t3.TextAlignment = TextAlignment.Center;
                if (i <= 10) { t3.Margin = new Thickness(0, 0, 430, 250 - i * 95); }
                if (11 <= i && i <= 20) { t3.Margin = new Thickness(0, 0, -180, 250 - (i - 10) * 95); }
                if (21 <= i && i <= 30) { t3.Margin = new Thickness(0, 0, -810, 250 - (i - 20) * 95); }
                paren++;
                t3.TabIndex = paren;
                grid_wrapper.Children.Add(t3);
                grid_wrapper.RegisterName(t3.Name, t3);
            }

            // Runs after all rows exist so that FindName succeeds. If a stored column 4 parses
            // above 0, the combo shows at that index and the three boxes are hidden. A value of 0
            // or below shows the boxes, and empty or null text leaves the row as built.
            for (int i = 1; i <= 30; i++)
            {
                System.Windows.Controls.ComboBox c = this.FindName("combo_" + i) as System.Windows.Controls.ComboBox;
                System.Windows.Controls.TextBox t2 = this.FindName("kuti_" + i) as System.Windows.Controls.TextBox;
                System.Windows.Controls.TextBox t1 = this.FindName("keta_" + i) as System.Windows.Controls.TextBox;
                System.Windows.Controls.TextBox t3 = this.FindName("time_" + i) as System.Windows.Controls.TextBox;
                int sub_data;
                // TryParse guards the Int32.Parse calls below, which read the same text again.
                if (Int32.TryParse(QuestionManager.Instance.mondai_setting[1, i, 4], out sub_data))
                {
                    if (Int32.Parse(QuestionManager.Instance.mondai_setting[1, i, 4]) > 0)
                    {
                        c.Visibility = Visibility.Visible;
                        t2.Visibility = Visibility.Hidden;
                        t1.Visibility = Visibility.Hidden;
                        t3.Visibility = Visibility.Hidden;
                        c.SelectedIndex = Int32.Parse(QuestionManager.Instance.mondai_setting[1, i, 4]);
                    }
                    else
                    {
                        c.Visibility = Visibility.Hidden;
                        t2.Visibility = Visibility.Visible;
                        t1.Visibility = Visibility.Visible;
                        t3.Visibility = Visibility.Visible;
                    }
                }
            }

            // Selecting the first set and copying its text puts set 1's name in the title box.
            combo_list.SelectedIndex = 0;
            textbox_title.Text = combo_list.Text;
            // Once 50 or more questions have been shown, opening this window clears the answers
            // and counts and puts the label back to 1. button_start_Click also refuses any start
            // that would pass 50.
            if (QuestionManager.Instance.Display_Count > 49)
            {
                QuestionManager.Instance.ResetAnswers();
                QuestionManager.Instance.ResetCount();
                QuestionManager.Instance.ResetDisplay_Count();
                FlashWindow.Instance.Setdiplay_answer_count(0);
                label_count.Text = (QuestionManager.Instance.Display_Count + 1).ToString();
            }
            // Competition names come from setting_Competiton.ini in the parent folder, read as
            // key:value lines. The name and name2 keys fill the two names; a missing file leaves
            // both empty.
            string settingDirPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\フラッシュ暗算ソフト";
            if (!Directory.Exists(settingDirPath))
            {
                Directory.CreateDirectory(settingDirPath);
            }
            string settingFilePath = settingDirPath + "\\setting_Competiton.ini";
            string name = "";
            string name2 = "";
            //ファイルが存在しているなら、FileStreamのインスタンスを生成(ファイルが存在しているときのみ生成できる)
            if (File.Exists(settingFilePath))
            {
                StreamReader r = new StreamReader(settingFilePath);
                while (r.Peek() != -1)
                {
                    string lineStr = r.ReadLine();
                    string[] values = lineStr.Split(':');
                    if (values[0] == "input")
                    {
                        Int32.Parse(values[1]);
                    }
                    else if (values[0] == "name")
                    {
                        name = values[1];
                        continue;
                    }
                    else if (values[0] == "name2")
                    {
                        name2 = values[1];
                        continue;
                    }
                }
                r.Close();
            }
            // The names go to the shared FlashWindow instance as well as to this window's labels.
            FlashWindow.Instance.SetCompetitionName(name);
            FlashWindow.Instance.SetCompetitionName2(name2);
            label_name.Content = name;
            label_name2.Content = name2;
        }

        /// <summary>
        /// Switches to SettingWindow. The new window becomes MainWindow once it has rendered, and
        /// this window closes 500 ms later, so it stays up until the next one has drawn.
        /// </summary>
        private void button_select_Click(object sender, RoutedEventArgs e)
        {
            SettingWindow w = new SettingWindow();
            w.Activated += delegate (object _sender, EventArgs _e)
            {
            };

            w.ContentRendered += delegate (object _sender, EventArgs _e)
            {
                // MainWindow moves to the new window before this one closes.
                Application.Current.MainWindow = w;
                var timer = new DispatcherTimer();
                var ms = 500;
                timer.Interval = new TimeSpan(0, 0, 0, 0, ms);
                timer.Tick += delegate (object _s2, EventArgs _e2)
                {
                    timer.Stop();
                    this.Close();
                };
                timer.Start();
            };
            w.Show();

        }

        /// <summary>
        /// Validates every row on screen, writes the selected set to its file and mirrors it into
        /// mondai_setting. Nothing is written if the file is missing or any row fails, and all
        /// error messages are shown together.
        /// </summary>
        private void button_save_Click(object sender, RoutedEventArgs e)
        {
            ///Userディレクトリを取得
            filePath = dirPath + "\\No" + (combo_list.SelectedIndex + 1).ToString() + ".ini";
            ///ファイルが存在しているか確認
            if (File.Exists(filePath))
            {
                string setumei1 = "";
                int m = 0;
                string set_mes = "";
                // The file starts with the set name line, followed by one line per kept row.
                setumei1 = "filename:" + textbox_title.Text + "\n";
                for (m = 1; m < 31; m++)
                {
                    System.Windows.Controls.ComboBox c = this.FindName("combo_" + m) as System.Windows.Controls.ComboBox;
                    if (c.Visibility == Visibility.Visible)
                    {
                        // A grade row on the blank choice is left out of the file. A row with a
                        // grade is written as ",,," plus its index, for example ",,,8" for 3級.
                        if (c.SelectedIndex > 0)
                        {
                            // set_level_save also copies that grade's digits, terms and seconds
                            // into the row's hidden boxes.
                            set_level_save(c.SelectedIndex, m);
                            setumei1 += ",,," + c.SelectedIndex.ToString() + "\n";
                        }
                        // Grade rows skip the text checks below, so their hidden boxes are not
                        // validated when saving.
                        continue;
                    }
                    System.Windows.Controls.TextBox text_1 = this.FindName("keta_" + m) as System.Windows.Controls.TextBox;
                    System.Windows.Controls.TextBox text_2 = this.FindName("kuti_" + m) as System.Windows.Controls.TextBox;
                    System.Windows.Controls.TextBox text_3 = this.FindName("time_" + m) as System.Windows.Controls.TextBox;
                    int i1 = 0;
                    double i2 = 0;
                    // b1 and b2 both parse into i1; only the success flags are used.
                    bool b1 = Int32.TryParse(text_1.Text, out i1);
                    bool b2 = Int32.TryParse(text_2.Text, out i1);
                    bool b3 = Double.TryParse(text_3.Text, out i2);
                    bool flg = true;
                    // chk_blank counts filled boxes. 3 is a full row; 0 is an empty row, dropped
                    // without a message; 1 or 2 is a partly filled row, which is an error.
                    int chk_blank = 3;
                    if (text_2.Text == "") { flg = false; chk_blank--; }
                    if (text_1.Text == "") { flg = false; chk_blank--; }
                    if (text_3.Text == "") { flg = false; chk_blank--; }
                    if (chk_blank == 1 || chk_blank == 2) { flg = false; set_mes += m.ToString() + "問目 入力されていない項目があります\n"; }
                    if (text_1.Text != "")
                    {
                        // Digits must be an integer from 1 to 5, terms an integer from 1 to 30,
                        // and seconds a number from 1 to 30, so 2.5 seconds is allowed.
                        if (!b1) { flg = false; set_mes += m.ToString() + "問目 桁数：正の整数(1桁～５桁)を入力してください\n"; }
                        else if (Int32.Parse(text_1.Text) < 1 || 5 < Int32.Parse(text_1.Text)) { flg = false; set_mes += m.ToString() + "問目 桁数：1桁から５桁までで入力してください\n"; }
                    }
                    if (text_2.Text != "")
                    {
                        if (!b2) { flg = false; set_mes += m.ToString() + "問目 口数：正の整数（１～３０口）を入力してください\n"; }
                        else if (Int32.Parse(text_2.Text) < 1 || 30 < Int32.Parse(text_2.Text)) { flg = false; set_mes += m.ToString() + "問目 口数：1口から３０口までで入力してください\n"; }
                    }
                    string s2 = "";
                    if (text_3.Text != "")
                    {
                        if (!b3) { flg = false; set_mes += m.ToString() + "問目 秒数：有効な数字を入力してください\n"; }
                        else if (Double.Parse(text_3.Text) < 1 || 30 < Double.Parse(text_3.Text)) { flg = false; set_mes += m.ToString() + "問目 秒数：秒数は1秒から３０秒までで入力してください\n"; }
                        if (b3)
                        {
                            double d = Double.Parse(text_3.Text);
                            // Seconds are stored with two decimals; for example, 4 becomes 4.00
                            // and 2.5 becomes 2.50.
                            s2 = d.ToString("F2");
                        }
                    }
                    // flg stays true only for a full, valid row. That row is written as
                    // digits,terms,seconds with a trailing comma, for example "2,5,4.00,"; the
                    // comma produces the empty fourth field the constructor expects.
                    if (flg)
                    {
                        setumei1 = setumei1 + (text_1.Text) + "," + (text_2.Text) + "," + (s2) + ",\n";
                    }
                }
                // Any message cancels the save before the file or mondai_setting changes.
                if (set_mes != "")
                {
                    System.Windows.MessageBox.Show(set_mes);
                    return;
                }
                Encoding enc = new UTF8Encoding(false);
                // The file is overwritten as UTF-8 without a byte-order mark.
                StreamWriter sw = new StreamWriter(filePath, false, enc);
                sw.Write(setumei1);
                sw.Close();
                setumei1 = "filename:" + textbox_title.Text + "\n";
                // Updates the in-memory name so that reselecting the set shows the new title.
                QuestionManager.Instance.mondai_setting[(combo_list.SelectedIndex + 1), 0, 0] = textbox_title.Text;
                int temp_data = combo_list.SelectedIndex;
                // q renumbers the kept rows from 1 in screen order, matching the row numbers the
                // constructor would give the saved lines. For example, filled rows 1 and 3 with
                // row 2 empty are stored as rows 1 and 2.
                int q = 0;
                string s = "";
                for (m = 1; m < 31; m++)
                {
                    System.Windows.Controls.TextBox text1 = this.FindName("keta_" + m) as System.Windows.Controls.TextBox;
                    System.Windows.Controls.TextBox text2 = this.FindName("kuti_" + m) as System.Windows.Controls.TextBox;
                    System.Windows.Controls.TextBox text3 = this.FindName("time_" + m) as System.Windows.Controls.TextBox;
                    System.Windows.Controls.ComboBox c = this.FindName("combo_" + m) as System.Windows.Controls.ComboBox;
                    if (c.Visibility == Visibility.Visible)
                    {
                        if (c.SelectedIndex > 0)
                        {
                            q++;
                            QuestionManager.Instance.mondai_setting[(temp_data + 1), q, 1] = "";
                            QuestionManager.Instance.mondai_setting[(temp_data + 1), q, 2] = "";
                            QuestionManager.Instance.mondai_setting[(temp_data + 1), q, 3] = "";
                            // Grade rows keep columns 1–3 empty and put the index in column 4.
                            // Typed rows get an empty column 4, which Combo_list_SelectionChanged
                            // treats as typed.
                            QuestionManager.Instance.mondai_setting[(temp_data + 1), q, 4] = c.SelectedIndex.ToString();
                        }
                    }
                    else if (text1.Text != "" && text2.Text != "" && text3.Text != "")
                    {
                        q++;
                        QuestionManager.Instance.mondai_setting[(temp_data + 1), q, 1] = text1.Text;
                        QuestionManager.Instance.mondai_setting[(temp_data + 1), q, 2] = text2.Text;
                        // Parsing cannot fail here because the validation pass already accepted
                        // this text.
                        s = (Double.Parse(text3.Text)).ToString("F2");
                        QuestionManager.Instance.mondai_setting[(temp_data + 1), q, 3] = s;
                        QuestionManager.Instance.mondai_setting[(temp_data + 1), q, 4] = "";
                    }
                }
                // Rows after the last kept one are cleared in memory. The matching screen rows go
                // back to typed mode with the combo set to 1級.
                for (m = (q + 1); m < 31; m++)
                {
                    QuestionManager.Instance.mondai_setting[(temp_data + 1), m, 1] = "";
                    QuestionManager.Instance.mondai_setting[(temp_data + 1), m, 2] = "";
                    QuestionManager.Instance.mondai_setting[(temp_data + 1), m, 3] = "";
                    QuestionManager.Instance.mondai_setting[(temp_data + 1), m, 4] = "";
                    System.Windows.Controls.ComboBox c = this.FindName("combo_" + m) as System.Windows.Controls.ComboBox;
                    System.Windows.Controls.TextBox text1 = this.FindName("keta_" + m) as System.Windows.Controls.TextBox;
                    System.Windows.Controls.TextBox text2 = this.FindName("kuti_" + m) as System.Windows.Controls.TextBox;
                    System.Windows.Controls.TextBox text3 = this.FindName("time_" + m) as System.Windows.Controls.TextBox;
                    ///コントロールのテキストボックス初期化
                    c.SelectedIndex = 10; c.Visibility = Visibility.Hidden;
                    text1.Visibility = Visibility.Visible;
                    text2.Visibility = Visibility.Visible;
                    text3.Visibility = Visibility.Visible;
                }
                System.Windows.MessageBox.Show("保存しました");
                // The item at the chosen index is replaced by the title text, and the saved index
                // is selected again afterwards.
                combo_list.Items[combo_list.SelectedIndex] = textbox_title.Text;
                combo_list.SelectedIndex = temp_data;
            }
        }

        /// <summary>
        /// Validates the typed boxes of all 30 rows, collects the usable rows into
        /// mondai_setting_use from row 1, checks the 50-question limit and asks the first row.
        /// </summary>
        private void button_start_Click(object sender, RoutedEventArgs e)
        {
            // Display_Count is handed to Display_Count_save_set before any check, so this happens
            // even when the start is refused.
            QuestionManager.Instance.Display_Count_save_set(QuestionManager.Instance.Display_Count);

            string set_mes = "";
            // Same checks and messages as saving, but over every row's boxes, including boxes
            // hidden behind a grade combo.
            for (int i = 1; i < 31; i++)
            {
                System.Windows.Controls.TextBox text1 = this.FindName("keta_" + i) as System.Windows.Controls.TextBox;
                System.Windows.Controls.TextBox text2 = this.FindName("kuti_" + i) as System.Windows.Controls.TextBox;
                System.Windows.Controls.TextBox text3 = this.FindName("time_" + i) as System.Windows.Controls.TextBox;

                int i1 = 0;
                double i2 = 0;
                bool b1 = Int32.TryParse(text1.Text, out i1);
                bool b2 = Int32.TryParse(text2.Text, out i1);
                bool b3 = Double.TryParse(text3.Text, out i2);
                int chk_blank = 3;
                if (text2.Text == "") { chk_blank--; }
                if (text1.Text == "") { chk_blank--; }
                if (text3.Text == "") { chk_blank--; }
                if (chk_blank == 1 || chk_blank == 2) { set_mes += i.ToString() + "問目 入力されていない項目があります\n"; }
                if (text1.Text != "")
                {
                    if (!b1) { set_mes += i.ToString() + "問目 桁数：正の整数(1桁～５桁)を入力してください\n"; }
                    else if (Int32.Parse(text1.Text) < 1 || 5 < Int32.Parse(text1.Text)) { set_mes += i.ToString() + "問目 桁数：1桁から５桁までで入力してください\n"; }
                }
                if (text2.Text != "")
                {
                    if (!b2) { set_mes += i.ToString() + "問目 口数：正の整数（１～３０口）を入力してください\n"; }
                    else if (Int32.Parse(text2.Text) < 1 || 30 < Int32.Parse(text2.Text)) { set_mes += i.ToString() + "問目 口数：1口から３０口までで入力してください\n"; }
                }
                if (text3.Text != "")
                {
                    if (!b3) { set_mes += i.ToString() + "問目 秒数：有効な数字を入力してください\n"; }
                    else if (Double.Parse(text3.Text) < 1 || 30 < Double.Parse(text3.Text)) { set_mes += i.ToString() + "問目 秒数：1秒から３０秒までで入力してください\n"; }
                }


            }
            // Any message stops the start before Questiontype, autostart or mondai_setting_use
            // change.
            if (set_mes != "")
            {
                System.Windows.MessageBox.Show(set_mes);
                return;
            }
            QuestionManager.Instance.Questiontype = 1;
            QuestionManager.Instance.autostart = combo_auto_start.SelectedIndex;
            int q = 0;
            // Kept rows are numbered q = 1, 2, ... in screen order. Grade rows with a grade go
            // through set_level, which writes the grade name into column 5. Full typed rows copy
            // the box text and put "0" in column 5, the marker start_question checks.
            for (int i = 1; i < 31; i++)
            {
                System.Windows.Controls.ComboBox c = this.FindName("combo_" + i) as System.Windows.Controls.ComboBox;
                if (c.Visibility == Visibility.Visible)
                {
                    if (c.SelectedIndex > 0)
                    {
                        q++;
                        set_level(c.SelectedIndex, q);
                    }
                }
                else
                {
                    System.Windows.Controls.TextBox text1 = this.FindName("keta_" + i) as System.Windows.Controls.TextBox;
                    System.Windows.Controls.TextBox text2 = this.FindName("kuti_" + i) as System.Windows.Controls.TextBox;
                    System.Windows.Controls.TextBox text3 = this.FindName("time_" + i) as System.Windows.Controls.TextBox;
                    if (text1.Text != "" && text2.Text != "" && text3.Text != "")
                    {
                        q++;
                        QuestionManager.Instance.mondai_setting_use[q, 1] = text1.Text;
                        QuestionManager.Instance.mondai_setting_use[q, 2] = text2.Text;
                        // Seconds go in as typed, without the two-decimal formatting used when
                        // saving.
                        QuestionManager.Instance.mondai_setting_use[q, 3] = text3.Text;
                        QuestionManager.Instance.mondai_setting_use[q, 5] = "0";
                    }
                }
            }
            // With no usable row the start stops; Questiontype and autostart have already been set
            // by this point.
            if (q == 0)
            {
                System.Windows.MessageBox.Show("問題が設定されていません。");
                return;
            }
            // For example, Display_Count 45 with 6 rows gives 51 and is refused, while 5 rows give
            // exactly 50 and are allowed.
            if (QuestionManager.Instance.Display_Count + q > 50)
            {
                System.Windows.MessageBox.Show("問題数が50問以上になります。問題数を減らすか問題数カウントをリセットしてから出題してください");
                return;
            }
            // Questiontype_num holds the number of rows in this session, and Questiontype_count
            // holds the row being asked, starting at 1.
            QuestionManager.Instance.Questiontype_num= q;
            Console.WriteLine(QuestionManager.Instance.Questiontype);
            QuestionManager.Instance.Questiontype = 1;
            QuestionManager.Instance.Questiontype_count = 1;
            // Row 1 starts the session; FlashWindow asks rows 2 to Questiontype_num in turn.
            start_question(1);

        }

        /// <summary>
        /// Asks row n of mondai_setting_use. Its column 5 is "0" for a typed row, or the grade
        /// name set_level stored. The grade branches repeat set_level's table (e.g. 3級 is 2
        /// digits, 6 terms, 5 seconds), so both must change together. Dan grades use lvlNum
        /// 21–30, while the grade box index for them is 11–20.
        /// </summary>
        public void start_question(int n)
        {
            if (QuestionManager.Instance.mondai_setting_use[n,5] == "0")
            {
                // A typed row uses lvlNum 0. Its digits pass through ChgStrToDigit, its terms
                // through Int32.Parse and its seconds through Decimal.Parse; for example, "3", "8"
                // and "2.5" give DigitTypes._3, 8 terms and 2.5 seconds. A column 5 that matches
                // no branch asks nothing.
                DoQuestion(0, "自由出題", ChgStrToDigit(QuestionManager.Instance.mondai_setting_use[n, 1]), Int32.Parse(QuestionManager.Instance.mondai_setting_use[n, 2]), Decimal.Parse(QuestionManager.Instance.mondai_setting_use[n, 3]), 1);
            }
            else if (QuestionManager.Instance.mondai_setting_use[n, 5] == "10級")
            {
                DoQuestion(10, "10級", QuestionSetting.DigitTypes._1, 4, 4, 1);
            }
            else if (QuestionManager.Instance.mondai_setting_use[n, 5] == "9級")
            {
                DoQuestion(9, "9級", QuestionSetting.DigitTypes._1, 5, 5, 1);
            }
            else if (QuestionManager.Instance.mondai_setting_use[n, 5] == "8級")
            {
                DoQuestion(8, "8級", QuestionSetting.DigitTypes._1, 6, 6, 1);
            }
            else if (QuestionManager.Instance.mondai_setting_use[n, 5] == "7級")
            {
                DoQuestion(7, "7級", QuestionSetting.DigitTypes._2, 3, 3, 1);
            }
            else if (QuestionManager.Instance.mondai_setting_use[n, 5] == "6級")
            {
                DoQuestion(6, "6級", QuestionSetting.DigitTypes._2, 3, 3, 1);
            }
            else if (QuestionManager.Instance.mondai_setting_use[n, 5] == "5級")
            {
                DoQuestion(5, "5級", QuestionSetting.DigitTypes._2, 4, 4, 1);
            }
            else if (QuestionManager.Instance.mondai_setting_use[n, 5] == "4級")
            {
                DoQuestion(4, "4級", QuestionSetting.DigitTypes._2, 5, 5, 1);
            }
            else if (QuestionManager.Instance.mondai_setting_use[n, 5] == "3級")
            {
                DoQuestion(3, "3級", QuestionSetting.DigitTypes._2, 6, 5, 1);
            }
            else if (QuestionManager.Instance.mondai_setting_use[n, 5] == "2級")
            {
                DoQuestion(2, "2級", QuestionSetting.DigitTypes._2, 8, 7, 1);
            }
            else if (QuestionManager.Instance.mondai_setting_use[n, 5] == "1級")
            {
                DoQuestion(1, "1級", QuestionSetting.DigitTypes._2, 10, 8, 1);
            }
            else if (QuestionManager.Instance.mondai_setting_use[n, 5] == "初段")
            {
                DoQuestion(21, "初段", QuestionSetting.DigitTypes._3, 4, 4, 1);
            }
            else if (QuestionManager.Instance.mondai_setting_use[n, 5] == "弐段")
            {
                DoQuestion(22, "弐段", QuestionSetting.DigitTypes._3, 5, 4, 1);
            }
            else if (QuestionManager.Instance.mondai_setting_use[n, 5] == "参段")
            {
                DoQuestion(23, "参段", QuestionSetting.DigitTypes._3, 6, 4, 1);
            }
            else if (QuestionManager.Instance.mondai_setting_use[n, 5] == "四段")
            {
                DoQuestion(24, "四段", QuestionSetting.DigitTypes._3, 7, 4, 1);
            }
            else if (QuestionManager.Instance.mondai_setting_use[n, 5] == "五段")
            {
                DoQuestion(25, "五段", QuestionSetting.DigitTypes._3, 8, 4, 1);
            }
            else if (QuestionManager.Instance.mondai_setting_use[n, 5] == "六段")
            {
                DoQuestion(26, "六段", QuestionSetting.DigitTypes._3, 9, 4, 1);
            }
            else if (QuestionManager.Instance.mondai_setting_use[n, 5] == "七段")
            {
                DoQuestion(27, "七段", QuestionSetting.DigitTypes._3, 10, 4, 1);
            }
            else if (QuestionManager.Instance.mondai_setting_use[n, 5] == "八段")
            {
                DoQuestion(28, "八段", QuestionSetting.DigitTypes._3, 12, 4, 1);
            }
            else if (QuestionManager.Instance.mondai_setting_use[n, 5] == "九段")
            {
                DoQuestion(29, "九段", QuestionSetting.DigitTypes._3, 15, 4, 1);
            }
            else if (QuestionManager.Instance.mondai_setting_use[n, 5] == "十段")
            {
                DoQuestion(30, "十段", QuestionSetting.DigitTypes._3, 15, 3, 1);
            }
        }

        /// <summary>
        /// Exit is refused while QuestionManager.Instance.Count is above 0, the state the message
        /// reports as questions with unchecked answers.
        /// </summary>
        private void button_end_Click(object sender, RoutedEventArgs e)
        {
            if (0 < QuestionManager.Instance.Count)
            {
                MessageBox.Show("答えを確認していない問題があります\n答えを確認してから終了してください");
                return;
            }
            processExit();
        }

        /// <summary>
        /// Returns to StartupWindow. With unchecked answers it asks first: OK hands Display_Count
        /// to Setdiplay_answer_count, and Cancel stays here.
        /// </summary>
        private void button_top_Click(object sender, RoutedEventArgs e)
        {
            if (0 < QuestionManager.Instance.Count)
            {
                var msRet = System.Windows.MessageBox.Show("答えを確認していない問題があります。\nトップページへ戻ると問題と答えがリセットされます\n本当にトップページへ戻りますか？", "終了確認", MessageBoxButton.OKCancel, MessageBoxImage.Question);
                // Cancel, or closing the box, returns without leaving.
                if (msRet == MessageBoxResult.No || msRet == MessageBoxResult.Cancel)
                {
                    return;
                }
                else if (msRet == MessageBoxResult.OK || msRet == MessageBoxResult.Yes)
                {
                    FlashWindow.Instance.Setdiplay_answer_count(QuestionManager.Instance.Display_Count);
                }
            }
            if (FlashWindow.Instance == null)
            {
                new FlashWindow();
            }

            // Same hand-over as button_select_Click: StartupWindow becomes MainWindow after it
            // renders, and this window closes 500 ms later.
            var win = new StartupWindow();
            win.ContentRendered += delegate (object _sender, EventArgs _e)
            {
                Application.Current.MainWindow = win;
                var timer = new DispatcherTimer();
                var ms = 500;
                timer.Interval = new TimeSpan(0, 0, 0, 0, ms);
                timer.Tick += delegate (object _s2, EventArgs _e2)
                {
                    timer.Stop();
                    this.Close();
                };
                timer.Start();
            };
            win.Show();
        }

        /// <summary>
        /// Exits at once when Count is 0. Otherwise it exits only after OK in the confirmation;
        /// Cancel leaves the window open.
        /// </summary>
        private void button_end_Click_Compulsion(object sender, RoutedEventArgs e)
        {
            if (0 < QuestionManager.Instance.Count)
            {
                var msRet = System.Windows.MessageBox.Show("答えを確認していない問題があります。\n本当にソフトを終了しますか？", "終了確認", MessageBoxButton.OKCancel, MessageBoxImage.Question);
                if (msRet == MessageBoxResult.OK)
                {
                    processExit();
                }
            }
            else
            {
                processExit();
            }
        }

        /// <summary>
        /// Opens a FlashWindow and switches FlashWindow.Instance to its answer view.
        /// </summary>
        private void Button_answer(object sender, RoutedEventArgs e)
        {
            FlashWindow md = new FlashWindow();
            md.Show();

            FlashWindow.Instance.GoToAnswerView();
        }

        /// <summary>
        /// Clears answers, question count and shown count after confirmation. With unchecked
        /// answers two OKs are needed; without them, one. Cancelling the first prompt returns,
        /// while cancelling the second still refreshes the label.
        /// </summary>
        private void button_count_reset_Click(object sender, RoutedEventArgs e)
        {
            if (0 < QuestionManager.Instance.Count)
            {
                var msRet = System.Windows.MessageBox.Show("答えを確認していない問題があります。\n本当に出題数をリセットしますか？", "終了確認", MessageBoxButton.OKCancel, MessageBoxImage.Question);
                if (msRet == MessageBoxResult.OK)
                {
                    var msrRet = System.Windows.MessageBox.Show("出題数のカウントをリセットしますか？", "リセット確認", MessageBoxButton.OKCancel, MessageBoxImage.Question);
                    if (msrRet == MessageBoxResult.OK)
                    {
                        QuestionManager.Instance.ResetAnswers();
                        QuestionManager.Instance.ResetCount();
                        QuestionManager.Instance.ResetDisplay_Count();
                        FlashWindow.Instance.Setdiplay_answer_count(0);
                        // After the reset there are no unchecked answers, so the normal end button
                        // is shown.
                        this.button_end.Visibility = Visibility.Visible;
                        System.Windows.MessageBox.Show("問題数のカウントをリセットしました");
                    }
                }
                else
                {
                    return;
                }
            }
            else
            {
                var msrRet = System.Windows.MessageBox.Show("出題数のカウントをリセットしますか？", "リセット確認", MessageBoxButton.OKCancel, MessageBoxImage.Question);
                if (msrRet == MessageBoxResult.OK)
                {
                    QuestionManager.Instance.ResetAnswers();
                    QuestionManager.Instance.ResetCount();
                    QuestionManager.Instance.ResetDisplay_Count();
                    FlashWindow.Instance.Setdiplay_answer_count(0);
                    System.Windows.MessageBox.Show("問題数のカウントをリセットしました");
                }
            }
            // After a reset Display_Count is 0, so the label shows 1.
            label_count.Text = (QuestionManager.Instance.Display_Count + 1).ToString();
        }

        /// <summary>
        /// Maps digit-count text to DigitTypes by exact match on "2" to "10". Any other text,
        /// including "1" and the empty string, gives _1; for example, "4" gives _4 and "12" gives
        /// _1.
        /// </summary>
        private QuestionSetting.DigitTypes ChgStrToDigit(string digitStr)
        {
            if (digitStr == "2")
                return QuestionSetting.DigitTypes._2;
            if (digitStr == "3")
                return QuestionSetting.DigitTypes._3;
            if (digitStr == "4")
                return QuestionSetting.DigitTypes._4;
            if (digitStr == "5")
                return QuestionSetting.DigitTypes._5;
            if (digitStr == "6")
                return QuestionSetting.DigitTypes._6;
            if (digitStr == "7")
                return QuestionSetting.DigitTypes._7;
            if (digitStr == "8")
                return QuestionSetting.DigitTypes._8;
            if (digitStr == "9")
                return QuestionSetting.DigitTypes._9;
            if (digitStr == "10")
                return QuestionSetting.DigitTypes._10;
            return QuestionSetting.DigitTypes._1;
        }



        /// <summary>
        /// Configures QuestionManager for one question and opens a FlashWindow to run it.
        /// start_question passes lvlNum 0 for a typed row, 1–10 for 10級 to 1級, and 21–30 for the
        /// dan grades.
        /// </summary>
        void DoQuestion(int lvlNum, string lvl, QuestionSetting.DigitTypes digit, int num, decimal tm, int cnt)
        {
            QuestionManager.Instance.Level = lvlNum;
            QuestionManager.Instance.mainasusyutudai = 0;

            if ((13 <= lvlNum) && lvlNum <= 20)
            {
                QuestionManager.Instance.Calculation_Type = false;
            }
            else
            {
                QuestionManager.Instance.Calculation_Type = true;
            }
            QuestionManager.Instance.Number_Balance = true;
            // kuriagari depends on lvlNum: 7–20 gives 0, 5–6 gives 2, and anything else gives 1.
            // For example, 10級 (10) gives 0 and 5級 (5) gives 2, while 3級 (3), a typed row (0) and
            // 初段 (21) all give 1.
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
            // Every ketasu entry from 1 to 30 gets the digit count taken from the enum name; for
            // example, DigitTypes._3 becomes "_3", then "3", then 3.
            for (int i = 1; i <= 30; i++)
            {
                QuestionManager.Instance.ketasu[i] = Int32.Parse(digit.ToString().Replace("_", ""));
            }

            //画面処理
            var md = new FlashWindow();
            // The QuestionSetting keeps the grade name, digit type, terms, seconds and question
            // count as the last-used settings in QuestionManager.Settings. These are set before
            // the window starts.
            var sett = new QuestionSetting();
            //設定の退避
            sett.level = lvl;
            sett.DigitType = digit;
            sett.Number = num;
            sett.Time = tm;
            sett.NumberOfQuestions = cnt;
            //最後に使った設定を記録しておく
            QuestionManager.Instance.Settings = sett;
            // Owner ties the flash window to this one, and start is called after Show.
            md.Owner = this;
            md.Show();
            md.start();
        }

        /// <summary>
        /// Loads set combo_list.SelectedIndex + 1 from mondai_setting into the 30 rows; for
        /// example, the second item loads set 2.
        /// </summary>
        private void Combo_list_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            int i = combo_list.SelectedIndex + 1;
            textbox_title.Text = QuestionManager.Instance.mondai_setting[i, 0, 0];
            for (int z = 1; z <= 30; z++)
            {
                System.Windows.Controls.ComboBox c = this.FindName("combo_" + z) as System.Windows.Controls.ComboBox;
                System.Windows.Controls.TextBox t2 = this.FindName("kuti_" + z) as System.Windows.Controls.TextBox;
                System.Windows.Controls.TextBox t1 = this.FindName("keta_" + z) as System.Windows.Controls.TextBox;
                System.Windows.Controls.TextBox t3 = this.FindName("time_" + z) as System.Windows.Controls.TextBox;
                int chceck_level;
                // A column 4 that parses as an integer marks a grade row. The combo shows that
                // index and the boxes are hidden, with their text left as it was.
                if (Int32.TryParse(QuestionManager.Instance.mondai_setting[i, z, 4], out chceck_level)) {
                    c.SelectedIndex = Int32.Parse(QuestionManager.Instance.mondai_setting[i, z, 4]);
                    c.Visibility = Visibility.Visible;
                    t2.Visibility = Visibility.Hidden;
                    t1.Visibility = Visibility.Hidden;
                    t3.Visibility = Visibility.Hidden;
                }
                else
                {
                    // Otherwise the row is typed, and null columns become empty boxes.
                    if (QuestionManager.Instance.mondai_setting[i, z, 1] != null)
                    {
                        t1.Text = QuestionManager.Instance.mondai_setting[i, z, 1];
                    }
                    else
                    {
                        t1.Text = "";
                    }
                    if (QuestionManager.Instance.mondai_setting[i, z, 2] != null)
                    {
                        t2.Text = QuestionManager.Instance.mondai_setting[i, z, 2];
                    } else {
                        t2.Text = "";
                    }
                    if (QuestionManager.Instance.mondai_setting[i, z, 3] != null)
                    {
                        t3.Text = QuestionManager.Instance.mondai_setting[i, z, 3];
                    }
                    else
                    {
                        t3.Text = "";
                    }
                    c.Visibility = Visibility.Hidden;
                    t2.Visibility = Visibility.Visible;
                    t1.Visibility = Visibility.Visible;
                    t3.Visibility = Visibility.Visible;
                }
            }
        }

        private void ComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Pushes a nested dispatcher frame and queues ExitFrames at Background priority to end it.
        /// Queued work of higher priority, such as rendering and input, therefore runs before this
        /// returns.
        /// </summary>
        private void DoEvents()
        {
            var frame = new DispatcherFrame();
            DispatcherOperationCallback callback = new DispatcherOperationCallback(ExitFrames);
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, callback, frame);
            Dispatcher.PushFrame(frame);
        }

        private object ExitFrames(object obj)
        {
            ((DispatcherFrame)obj).Continue = false;
            return null;
        }

        

        /// <summary>
        /// Toggles a row between grade and typed mode. The row number comes from the label's name;
        /// for example, num_7 gives 7. The hidden controls keep their values.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            string name = ((System.Windows.Controls.Label)sender).Name.Replace("num_", "");
            System.Windows.Controls.ComboBox c = this.FindName("combo_" + name) as System.Windows.Controls.ComboBox;
            System.Windows.Controls.TextBox text1 = this.FindName("keta_" + name) as System.Windows.Controls.TextBox;
            System.Windows.Controls.TextBox text2 = this.FindName("kuti_" + name) as System.Windows.Controls.TextBox;
            System.Windows.Controls.TextBox text3 = this.FindName("time_" + name) as System.Windows.Controls.TextBox;
            if (c.Visibility == Visibility.Visible)
            {
                c.Visibility = Visibility.Hidden;
                text1.Visibility = Visibility.Visible;
                text2.Visibility = Visibility.Visible;
                text3.Visibility = Visibility.Visible;
            }
            else
            {
                c.Visibility = Visibility.Visible;
                text1.Visibility = Visibility.Hidden;
                text2.Visibility = Visibility.Hidden;
                text3.Visibility = Visibility.Hidden;
            }
        }

        private void set_level(int level_num, int mondai_num)
        {
            int keta = 0;
            int kuti = 0;
            int time = 0;
            string text = "";
            // level_num is the grade box index, in list_level order: 1 = 10級 through 10 = 1級, then
            // 11 = 初段 through 20 = 十段. keta, kuti and time are digits, terms and seconds. Any other
            // index leaves 0, 0, 0 and an empty name.
            if (level_num == 1)
            {
                keta = 1;
                kuti = 4;
                time = 4;
                text = "10級";
            }
            else if (level_num == 2)
            {
                keta = 1;
                kuti = 5;
                time = 5;
                text = "9級";
            }
            else if (level_num == 3)
            {
                keta = 1;
                kuti = 6;
                time = 6;
                text = "8級";
            }
            else if (level_num == 4)
            {
                keta = 2;
                kuti = 3;
                time = 3;
                text = "7級";
            }
            else if (level_num == 5)
            {
                keta = 2;
                kuti = 3;
                time = 3;
                text = "6級";
            }
            else if (level_num == 6)
            {
                keta = 2;
                kuti = 4;
                time = 4;
                text = "5級";
            }
            else if (level_num == 7)
            {
                keta = 2;
                kuti = 5;
                time = 5;
                text = "4級";
            }
            else if (level_num == 8)
            {
                keta = 2;
                kuti = 6;
                time = 5;
                text = "3級";
            }
            else if (level_num == 9)
            {
                keta = 2;
                kuti = 8;
                time = 7;
                text = "2級";
            }
            else if (level_num == 10)
            {
                keta = 2;
                kuti = 10;
                time = 8;
                text = "1級";
            }
            else if (level_num == 11)
            {
                keta = 3;
                kuti = 4;
                time = 4;
                text = "初段";
            }
            else if (level_num == 12)
            {
                keta = 3;
                kuti = 5;
                time = 4;
                text = "弐段";
            }
            else if (level_num == 13)
            {
                keta = 3;
                kuti = 6;
                time = 4;
                text = "参段";
            }
            else if (level_num == 14)
            {
                keta = 3;
                kuti = 7;
                time = 4;
                text = "四段";
            }
            else if (level_num == 15)
            {
                keta = 3;
                kuti = 8;
                time = 4;
                text = "五段";
            }
            else if (level_num == 16)
            {
                keta = 3;
                kuti = 9;
                time = 4;
                text = "六段";
            }
            else if (level_num == 17)
            {
                keta = 3;
                kuti = 10;
                time = 4;
                text = "七段";
            }
            else if (level_num == 18)
            {
                keta = 3;
                kuti = 12;
                time = 4;
                text = "八段";
            }
            else if (level_num == 19)
            {
                keta = 3;
                kuti = 15;
                time = 4;
                text = "九段";
            }
            else if (level_num == 20)
            {
                keta = 3;
                kuti = 15;
                time = 3;
                text = "十段";
            }
            // Writes digits, terms and seconds into columns 1–3 and the grade name into column 5,
            // the text start_question matches. For example, index 8 writes 2, 6, 5 and 3級.
            QuestionManager.Instance.mondai_setting_use[mondai_num, 1] = keta.ToString();
            QuestionManager.Instance.mondai_setting_use[mondai_num, 2] = kuti.ToString();
            QuestionManager.Instance.mondai_setting_use[mondai_num, 3] = time.ToString();
            QuestionManager.Instance.mondai_setting_use[mondai_num, 5] = text;
        }

        /// <summary>
        /// Uses the same grade table as set_level, without the name. It writes into the hidden text
        /// boxes of screen row mondai_num instead of mondai_setting_use; for example, index 12 puts
        /// 3, 5 and 4. An index outside 1–20 writes 0, 0, 0. The two tables and start_question must
        /// change together.
        /// </summary>
        private void set_level_save(int level_num, int mondai_num)
        {
            int keta = 0;
            int kuti = 0;
            int time = 0;
            if (level_num == 1)
            {
                keta = 1;
                kuti = 4;
                time = 4;
            }
            else if (level_num == 2)
            {
                keta = 1;
                kuti = 5;
                time = 5;
            }
            else if (level_num == 3)
            {
                keta = 1;
                kuti = 6;
                time = 6;
            }
            else if (level_num == 4)
            {
                keta = 2;
                kuti = 3;
                time = 3;
            }
            else if (level_num == 5)
            {
                keta = 2;
                kuti = 3;
                time = 3;
            }
            else if (level_num == 6)
            {
                keta = 2;
                kuti = 4;
                time = 4;
            }
            else if (level_num == 7)
            {
                keta = 2;
                kuti = 5;
                time = 5;
            }
            else if (level_num == 8)
            {
                keta = 2;
                kuti = 6;
                time = 5;
            }
            else if (level_num == 9)
            {
                keta = 2;
                kuti = 8;
                time = 7;
            }
            else if (level_num == 10)
            {
                keta = 2;
                kuti = 10;
                time = 8;
            }
            else if (level_num == 11)
            {
                keta = 3;
                kuti = 4;
                time = 4;
            }
            else if (level_num == 12)
            {
                keta = 3;
                kuti = 5;
                time = 4;
            }
            else if (level_num == 13)
            {
                keta = 3;
                kuti = 6;
                time = 4;
            }
            else if (level_num == 14)
            {
                keta = 3;
                kuti = 7;
                time = 4;
            }
            else if (level_num == 15)
            {
                keta = 3;
                kuti = 8;
                time = 4;
            }
            else if (level_num == 16)
            {
                keta = 3;
                kuti = 9;
                time = 4;
            }
            else if (level_num == 17)
            {
                keta = 3;
                kuti = 10;
                time = 4;
            }
            else if (level_num == 18)
            {
                keta = 3;
                kuti = 12;
                time = 4;
            }
            else if (level_num == 19)
            {
                keta = 3;
                kuti = 15;
                time = 4;
            }
            else if (level_num == 20)
            {
                keta = 3;
                kuti = 15;
                time = 3;
            }
            System.Windows.Controls.TextBox text1 = this.FindName("keta_" + mondai_num) as System.Windows.Controls.TextBox;
            System.Windows.Controls.TextBox text2 = this.FindName("kuti_" + mondai_num) as System.Windows.Controls.TextBox;
            System.Windows.Controls.TextBox text3 = this.FindName("time_" + mondai_num) as System.Windows.Controls.TextBox;
            text1.Text = keta.ToString();
            text2.Text = kuti.ToString();
            text3.Text = time.ToString();
        }

        /// <summary>
        /// Returns the grade index of a row in grade mode, or 0 for a typed row.
        /// </summary>
        private int kyu_select(int num)
        {
            System.Windows.Controls.ComboBox c = this.FindName("combo_" + num) as System.Windows.Controls.ComboBox;
            if (c.Visibility == Visibility.Visible)
            {
                return c.SelectedIndex;
            }
            return 0;
        }

        /// <summary>
        /// Enter moves focus from keta_n to kuti_n to time_n to keta_(n+1), so focus walks along a
        /// row and then on to the next. Other focused elements are left alone.
        /// </summary>
        private void Enter_key_next_control()
        {
            System.Windows.FrameworkElement element = FocusManager.GetFocusedElement(this) as System.Windows.FrameworkElement;
            // Nothing happens when no element in this window has focus.
            if (element == null)
                return;
            if(element.Name.Contains("keta"))
            {
                ((System.Windows.Controls.TextBox)this.FindName(element.Name.Replace("keta", "kuti"))).Focus();
            } 
            else if (element.Name.Contains("kuti"))
            {
                ((System.Windows.Controls.TextBox)this.FindName(element.Name.Replace("kuti", "time"))).Focus();
            }
            else if (element.Name.Contains("time"))
            {
                // For example, time_12 gives 12 and moves focus to keta_13, while time_30 wraps to
                // keta_1.
                int num = Int32.Parse(element.Name.Replace("time_", ""));
                if (num == 30) num = 1;
                else num++;
                ((System.Windows.Controls.TextBox)this.FindName("keta_" + num)).Focus();
            }

        }
    }
}
