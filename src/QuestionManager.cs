/*
 * Holds the state of a flash-calculation drill in one shared instance and builds each question as
 * rows of digits. The answer list with its movable current index, the entered inputs, the result
 * lines and several counters are plain state that callers reset, add to and read.
 * MakeCurrentQuestion moves the current question to the previous slot and calls CreateQuestion,
 * which reads public fields such as Level, kutisu, ketasu and kuriagari that must be set
 * beforehand, then runs free_Limit or Not_Limit until a set of rows passes every check. Not_Limit
 * draws digits from a shared pool, top place first, and classifies each one against the running
 * total through the kasan_bunrui and genzan_bunrui tables. It then runs whole-question checks for
 * categories, carries and repeated digits. WriteHistory and WriteLog append text to files in the
 * user's Documents folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace FlashAnzanKyogi {
    /// <summary>
    /// 出題、回答を管理するクラス
    /// </summary>
    public class QuestionManager {
        /// <summary>
        /// シングルトンインスタンス
        /// </summary>
        static QuestionManager instance = new QuestionManager();

        /// <summary>
        /// 生成済みの問題を保持した配列
        /// </summary>
        public List<Question> Questions = new List<Question>();

        /// <summary>
        /// 出題した問題を保持するリスト
        /// </summary>
        List<Question> _questions = new List<Question>();

        /// <summary>
        /// 回答を保持するリスト
        /// </summary>
        List<int> _answers = new List<int>();

        /// <summary>
        /// カレントの回答のインデックス
        /// </summary>
        int _current_answer_index = -1;

        /// <summary>
        /// 入力欄の値を保持するリスト
        /// </summary>
        List<string> _inputs = new List<string>();

        /// <summary>
        /// 採点・反復練習の正誤表を保持するリスト
        /// </summary>
        List<string> _results = new List<string>();

        public string inputVal = "";
        public string answerVal = "";
        public string res = "";

        /// <summary>
        /// シングルトンインスタンスを返すプロパティ
        /// </summary>
        public static QuestionManager Instance {
            get {
                // Every caller gets this one object, created together with the class, so all
                // lists, counters and generator arrays below are shared by the whole program.
                return instance;
            }
        }

        /// <summary>
        /// 回答を読み取るためのフィールド
        /// </summary>
        public int[] Answers {
            get {
                // ToArray builds a new array on each read, so changing the returned array does not
                // touch the stored answers.
                return _answers.ToArray();
            }
        }

        /// <summary>
        /// 回答をリセットするメソッド
        /// </summary>
        public void ResetAnswers() {
            _answers.Clear();
            // -1 is the no-answer state tested by AddAnswer and read by CurrentAnswer.
            _current_answer_index = -1;
        }

        /// <summary>
        /// 回答を追加するメソッド
        /// </summary>
        /// <param name="answer">
        /// 回答
        /// </param>
        public void AddAnswer(int answer) {
            _answers.Add(answer);
            // Only the first answer after a reset moves the index off -1. Later answers are
            // appended without moving it, so the current answer stays where navigation left it.
            if (_current_answer_index == -1) _current_answer_index = 0;
        }

        /// <summary>
        /// 最後に入力された回答を消去するメソッド
        /// </summary>
        public void RemoveLastAnswer() {
            // The index steps back only when it would pass the last answer, so it is -1 once no
            // answer is left.
            if (_answers.Count == 0) return;        // 回答がないため中断
            _answers.RemoveAt(_answers.Count - 1);     // 最後に入力された回答を削除
            if (_current_answer_index == _answers.Count) _current_answer_index--;                   // 回答のインデックスをひとつ戻す
        }

        /// <summary>
        /// カレントの回答を返すプロパティ
        /// </summary>
        public int CurrentAnswer {
            get {
                // Reads the list at the current index. While the index is -1, either with no
                // answers or after ResetAnswers, or once it is moved past either end, List<int>
                // throws ArgumentOutOfRangeException.
                return _answers[_current_answer_index];
            }
        }

        /// <summary>
        /// カレントの回答番号を返すプロパティ
        /// </summary>
        public int CurrentAnswerNumber {
            get {
                // One-based number for display: index 0 gives 1, and the no-answer index -1 gives
                // 0.
                return _current_answer_index + 1;
            }
        }

        /// <summary>
        /// 回答の数を返すプロパティ
        /// </summary>
        public int CountOfAnswer {
            get {
                return _answers.Count;
            }
        }

        /// <summary>
        /// 一つ前の回答に移動するメソッド
        /// </summary>
        public void PrevAnswer() {
            // PrevAnswer, NextAnswer and the moves below change the index without a bounds check.
            // IsFirstAnswer and IsLastAnswer tell where the ends are, and CurrentAnswer throws
            // once the index leaves the range 0 to CountOfAnswer - 1.
            _current_answer_index--;
        }

        /// <summary>
        /// 一つ先の回答に移動するメソッド
        /// </summary>
        public void NextAnswer() {
            _current_answer_index++;
        }

        /// <summary>
        /// 最初の回答に移動するメソッド
        /// </summary>
        public void FirstAnswer() {
            _current_answer_index = 0;
        }

        /// <summary>
        /// 最後の回答に移動するメソッド
        /// </summary>
        public void LastAnswer() {
            // With no answers this sets -1, the same no-answer state that ResetAnswers leaves.
            _current_answer_index = _answers.Count - 1;
        }

        /// <summary>
        /// 最初の問題かどうかを返すプロパティ
        /// </summary>
        public bool IsFirstAnswer {
            get {
                return _current_answer_index == 0;
            }
        }

        /// <summary>
        /// 最後の問題かどうかを返すプロパティ
        /// </summary>
        public bool IsLastAnswer {
            get {
                // With no answers both sides are -1, so this reads true while IsFirstAnswer reads
                // false.
                return _answers.Count - 1 == _current_answer_index;
            }
        }


        public bool isLastQuestion;

        /// <summary>
        /// 最後の問題かどうかを返すプロパティ
        /// </summary>
        public bool IsLastQuestion {
            get {
                // Compares the configured question count with the Count raised by IncrementCount,
                // so it turns true on the question whose number equals the setting. Settings must
                // be assigned before this is read, or the access throws NullReferenceException.
                return Settings.NumberOfQuestions == Count;
            }
        }

        /// <summary>
        /// 問題の配列をリセットするメソッド
        /// </summary>
        public void ResetQuestion() {
            _questions.Clear();
        }

        /// <summary>
        /// 問題を追加するメソッド
        /// </summary>
        /// <param name="qes">
        /// 問題
        /// </param>
        public void AddQuestion(Question qes) {
            _questions.Add(qes);
        }

        /// <summary>
        /// 問題を取得するメソッド
        /// </summary>
        public List<Question> GetQuestion() {
            // Returns the stored list itself rather than a copy, so a caller that changes it
            // changes the questions held here. GetInput and GetResult behave the same way.
            return _questions;
        }

        /// <summary>
        /// 入力欄の値の配列をリセットするメソッド
        /// </summary>
        public void ResetInput() {
            _inputs.Clear();
        }

        /// <summary>
        /// 入力欄の値を追加するメソッド
        /// </summary>
        /// <param name="input">
        /// 入力欄の値
        /// </param>
        public void AddInput(string input) {
            _inputs.Add(input);
        }

        /// <summary>
        /// 入力欄の値を取得するメソッド
        /// </summary>
        public List<string> GetInput() {
            return _inputs;
        }
        /// <summary>
        /// 採点・反復練習の正誤表リセットするメソッド
        /// </summary>
        public void ResetResult() {
            _results.Clear();
            // Clearing the result list also restarts the repeat count that AddResultCnt raises.
            _resultCnt = 0;
        }
        /// <summary>
        /// 採点・反復練習の正誤表を追加するメソッド
        /// </summary>
        public void AddResult(string res) {
            _results.Add(res);
        }
        /// <summary>
        /// 採点・反復練習の正誤表を取得するメソッド
        /// </summary>
        public List<string> GetResult() {
            return _results;
        }

        /// <summary>
        /// 反復数回数増加するメソッド
        /// </summary>
        public void AddResultCnt() {
            _resultCnt = _resultCnt + 1;
        }
        /// <summary>
        /// 反復数回数を取得するメソッド
        /// </summary>
        public int GetResultCnt() {
            return _resultCnt;
        }
        /// <summary>
        /// 確認モードの記録用変数
        /// </summary>
        private int _resultCnt;
        /// <summary>
        /// 反復見るかどうかを記録する変数
        /// </summary>
        bool isExamine;
        /// <summary>
        /// 反復数を記録する変数
        /// </summary>
        int examineCount;
        /// <summary>
        /// 反復練習するかどうかセットするメソッド
        /// </summary>
        public void SetIsExamine(bool isExm) {
            isExamine = isExm;
        }
        /// <summary>
        /// セットした状態を取得するメソッド
        /// </summary>
        public bool GetIsExamine() {
            return isExamine;
        }
        /// <summary>
        /// 反復数回数を今何回目をリセットするメソッド
        /// </summary>
        public void ResetExamineCount() {
            // The repeat number is one-based: a reset makes it 1, and each AddExamineCount then
            // gives 2, 3 and so on.
            examineCount = 1;
        }
        /// <summary>
        /// 反復数回数を今何回目を増やすメソッド
        /// </summary>
        public void AddExamineCount() {
            examineCount = examineCount + 1;
        }
        /// <summary>
        /// 反復数回数を今何回目かを取得するメソッド
        /// </summary>
        public int GetExamineCount() {
            return examineCount;
        }
        /// <summary>
		/// 現在何問目のカウント
		/// </summary>
		private int _Count;

        /// <summary>
        /// 現在何問目のカウントを返すプロパティ
        /// </summary>
        public int Count {
            get {
                return _Count;
            }
        }

        /// <summary>
        /// 現在何問目のカウントを増やすメソッド
        /// </summary>
        public void IncrementCount() {
            _Count++;
        }
        /// <summary>
        /// 現在何問目のカウントを減らすメソッド
        /// </summary>
        public void DerementCount() {
            // Nothing here stops the count from going below 0.
            _Count--;
        }

        /// <summary>
        /// 現在何問目のカウントをリセットするメソッド
        /// </summary>
        public void ResetCount() {
            _Count = 0;
        }
        /// <summary>
        /// 次に表示する問題の数
        /// </summary>
        private int _Display_Count;
        /// <summary>
        /// 次に表示する問題の数save用に分ける
        /// </summary>
        private int _Display_Count_save;
        /// <summary>
        /// 次に表示する問題の数を返すプロパティ
        /// </summary>
        public int Display_Count {
            get {
                return _Display_Count;
            }
        }
        /// <summary>
        /// 次に表示する問題の数を返すプロパティsave用に分ける
        /// </summary>
        public int Display_Count_save {
            get {
                return _Display_Count_save;
            }
        }
        /// <summary>
        /// 次に表示する問題の数saveを設定する
        /// </summary>
        public void Display_Count_save_set(int setcount) {
            // Display_Count_save is a separate value from Display_Count. Only this setter changes
            // it, and the increment, decrement and reset methods below act on Display_Count alone.
            _Display_Count_save = setcount;
        }
        /// <summary>
        /// 次に表示する問題の数を増やすメソッド
        /// </summary>
        public void IncrementDisplay_Count() {
            _Display_Count++;
        }
        /// <summary>
        /// 次に表示する問題の数を減らすメソッド
        /// </summary>
        public void DerementDisplay_Count() {
            _Display_Count--;
        }

        /// <summary>
        /// 次に表示する問題の数をリセットするメソッド
        /// </summary>
        public void ResetDisplay_Count() {
            _Display_Count = 0;
        }
        /// <summary>
        /// 次に表示する問題の数を設定するメソッド
        /// </summary>
        public void Display_Count_set(int setcount) {
            _Display_Count = setcount;
        }
        /// <summary>
        /// 現在の設定内の出題数を返すプロパティ
        /// </summary>
        public int NumberOfQuestions {
            get {
                // 設定の出題数が1の時は数えた出題数を返す
                if (Settings.NumberOfQuestions == 1) return _number_of_questions;
                // Any setting other than 1 is returned as it is.
                return Settings.NumberOfQuestions;
            }
        }

        /// <summary>
        /// 出題数を増やすメソッド
        /// </summary>
        public void IncrementNumberOfQuestions() {
            // This counter is read only through NumberOfQuestions while the setting is 1, and
            // ResetNumberOfQuestions puts it back to 0.
            _number_of_questions++;
        }

        /// <summary>
        /// 出題数をリセットするメソッド
        /// </summary>
        public void ResetNumberOfQuestions() {
            _number_of_questions = 0;
        }

        /// <summary>
        /// 現在出題中の問題を返すプロパティ
        /// </summary>
        public Question CurrentQuestion {
            get {
                return _currentQuestion;
            }
        }

        /// <summary>
        /// 前問を返すプロパティ
        /// </summary>
        public Question PreviusQuestion {
            get {
                return _previusQuestion;
            }
        }

        /// <summary>
        /// 桁の種類を桁数のリストに変換するメソッド
        /// </summary>
        public static List<int> DigitTypeToDigits(QuestionSetting.DigitTypes digitType) {
            // Each supported digit type gives a list with one entry, its digit count, so _2 gives
            // [2]. Any other value throws ArgumentOutOfRangeException naming digitType.
            List<int> digits = new List<int>();
            switch (digitType) {
                case QuestionSetting.DigitTypes._1:
                    digits.Add(1);
                    break;
                case QuestionSetting.DigitTypes._2:
                    digits.Add(2);
                    break;
                case QuestionSetting.DigitTypes._3:
                    digits.Add(3);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("digitType");
            }
            return digits;
        }

        /// <summary>
        /// 現在出題中の問題をリセットするメソッド
        /// </summary>
        public void ResetCurrentQuestion() {
            // Clears only the current question. PreviusQuestion keeps its value, and the next
            // MakeCurrentQuestion then sets the previous question to null.
            _currentQuestion = null;
        }

        /// <summary>
        /// 問題を生成して現在出題中の問題にするメソッド
        /// </summary>
        public void MakeCurrentQuestion() {
            // The old current question is stored as the previous one before generation replaces
            // it. Reversing these two lines would leave both properties pointing at the new
            // question.
            _previusQuestion = _currentQuestion;
            _currentQuestion = MakeQuestion();
        }

        /// <summary>
        /// 問題を生成するメソッド
        /// </summary>
        public Question MakeQuestion() {
            // Builds a question without storing it as current. Generator state such as kako_mondai
            // still changes, so this call also affects the repeat check made for the next
            // question.
            return CreateQuestion();
        }

        //問題を生成する
        Question CreateQuestion()
        {
            // Restores the category flags to their base state before Settei_Reset applies the
            // per-level changes: 11 and 21 to 23 allowed, 31 to 33 and 41 to 46 off.
            ReadSetting();

            // kuriagarimondai marks question numbers 1 to 15. It is cleared on every call, and
            // only levels 5 and 6 fill it; Not_Limit reads it when kuriagari is 2.
            for (int i = 1; i <= 15; i++)
            {
                kuriagarimondai[i] = false;
            }
            int bangou = 0;
            if (Level == 6)
            {
                // Next's upper bound is exclusive, so Level 6 marks 2 to 4 numbers and Level 5
                // marks 4 to 6. Every other level keeps 0 and marks none.
                bangou = new System.Random().Next(2, 5);
            }
            else if (Level == 5)
            {
                bangou = new System.Random().Next(4, 7);
            }
            // kuriagari_kazu keeps the count because bangou is reused for the drawn numbers below.
            int kuriagari_kazu = bangou;
            //繰り上がり問題にする番号を選ぶ
            for (int i = 1; i <= kuriagari_kazu; i++)
            {
                do
                {
                    // Redraws until it finds an unmarked number from 1 to 15, so the loop ends
                    // with exactly kuriagari_kazu distinct marks. At most 6 of the 15 are ever
                    // asked for.
                    bangou = new System.Random().Next(1, 16);
                } while (kuriagarimondai[bangou]);
                kuriagarimondai[bangou] = true;
            }

            bangou = 0;
            // bunrui46_7_10 marks the question numbers that must show category 46 in levels 8 to
            // 10. Settei_Reset and the level checks in Not_Limit read it at mondai_bangou.
            for (int i = 1; i < 16; i++)
            {
                bunrui46_7_10[i] = false;
            }
            //乱列繰上りをさせる番号を選ぶ
            if (Level == 8)
            {
                // Numbers are drawn with Next(1, 15), so only 1 to 14 can be marked: Level 8 marks
                // 5 of them, Level 9 marks 3 and Level 10 marks 2.
                for (int i = 1; i < 6; i++)
                {
                    System.Random rd = new System.Random();
                    do
                    {
                        bangou = rd.Next(1, 15);
                    } while (bunrui46_7_10[bangou]);
                    bunrui46_7_10[bangou] = true;
                }
            }
            else if (Level == 9)
            {
                for (int i = 1; i < 4; i++)
                {
                    do
                    {
                        bangou = new System.Random().Next(1, 15);
                    } while (bunrui46_7_10[bangou]);
                    bunrui46_7_10[bangou] = true;
                }
            }
            else if (Level == 10)
            {
                for (int i = 1; i < 3; i++)
                {
                    do
                    {
                        bangou = new System.Random().Next(1, 15);
                    } while (bunrui46_7_10[bangou]);
                    bunrui46_7_10[bangou] = true;
                }
            }

            // Generation runs with mondai_bangou at 1, so index 1 of kuriagarimondai and
            // bunrui46_7_10 decides this question. The loop ends once the number is raised to 2.
            mondai_bangou = 1;
            while (mondai_bangou <= 1)
            {
                bool sakusei_ok = true;
                do
                {
                    sakusei_ok = true;
                    // Zeroes mondai, so rows past kutisu stay 0 in the comparison below.
                    // free_Limit and Not_Limit also call it at the start of each of their own
                    // attempts.
                    Settei_Reset();
                    // Level 0 uses free_Limit, which has no category, carry or subtraction rules.
                    // Every other level goes through Not_Limit.
                    if (Level == 0)
                    {
                        free_Limit();
                    }
                    else
                    {
                        Not_Limit();
                    }

                    //生成した数字を口ごとの数にまとめる
                    for (int kuti = 1; kuti <= kutisu; kuti++)
                    {
                        mondai[kuti] = 0;
                        for (int gyo = 1; gyo <= ketasu[kuti]; gyo++)
                        {
                            // Rebuilds each row's value from its places, with the units at gyo 1.
                            // For example, digits 7, 4 and 2 at gyo 1, 2 and 3 give 7 + 40 + 200 =
                            // 247, which is stored as -247 when the row is subtracted.
                            mondai[kuti] = mondai[kuti] + sakusei_suuzi[kuti, gyo] * (int)Math.Pow(10, gyo - 1);
                        }
                        if (genzan[kuti])
                        {
                            mondai[kuti] = mondai[kuti] * -1;
                        }
                    }

                    //過去の問題と同じものがあれば作り直す
                    int onaji_count = 0;
                    // kako_mondai holds the last accepted question in its row 1 and keeps it
                    // between calls. Each of its 15 rows is compared with the new question over
                    // all 30 slots, and any full match forces a new try.
                    for (int i = 1; i <= 15; i++)
                    {
                        bool tigau = false;
                        for (int j = 1; j <= 30; j++)
                        {
                            if (kako_mondai[i, j] != mondai[j])
                            {
                                tigau = true;
                                break;
                            }
                        }
                        if (!tigau)
                        {
                            onaji_count++;
                        }
                    }
                    if (onaji_count > 0)
                    {
                        sakusei_ok = false;
                    }
                    // A single-row question skips the full-match rule, but the first-row test
                    // below still applies to it.
                    if (kutisu == 1)
                    {
                        sakusei_ok = true;
                    }
                    // Even when other rows differ, a first row equal to the last question's first
                    // row forces a new try.
                    if (mondai[1] == kako_mondai[1, 1])
                    {
                        sakusei_ok = false;
                    }
                } while (!sakusei_ok);

                // kako_mondai is private and only its row 1 is written, so after this it holds the
                // row values of the question just accepted.
                for (int i = 1; i <= 30; i++)
                {
                    kako_mondai[1, i] = mondai[i];
                }
                mondai_bangou++;
            }

            // Unused rows and slots are zero, so they add nothing to the answer and are not
            // listed. Subtracted rows are listed negative: rows 52 and -17 give Numbers [52, -17]
            // and Answer 35.
            Question question = new Question();
            for (int i = 1; i <= 15; i++)
            {
                for (int j = 1; j <= 30; j++)
                {
                    if ((int)kako_mondai[i, j] != 0)
                    {
                        question.Numbers.Add((int)kako_mondai[i, j]);
                    }
                    question.Answer += (int)kako_mondai[i, j];
                }
            }

            // Makes sure Practice_personal.csv exists in the FLASH_Competition folder: a Shift_JIS
            // writer opened in append mode creates the file if it is missing and is closed at once
            // without writing text. Any failure is ignored, so the question is still returned.
            try
            {
                string dirName = "FLASH_Competition";
                // SpecialFolder.Personal and SpecialFolder.MyDocuments share one enum value, so
                // this is the same folder that WriteHistory and WriteLog use.
                string fullDirPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/" + dirName;
                System.IO.Directory.CreateDirectory(fullDirPath);
                new StreamWriter(fullDirPath + "\\Practice_personal.csv", true, Encoding.GetEncoding("shift_jis")).Close();
            }
            catch
            {
            }
            return question;
        }

        /// <summary>
        /// Raised by IncrementNumberOfQuestions and read by NumberOfQuestions only when the setting
        /// is 1.
        /// </summary>
        private int _number_of_questions;
        
        /// <summary>
        /// Level selects the rule set: 0 goes to free_Limit, and levels 1, 5 to 12 and above 20
        /// each have their own branches in Settei_Reset and Not_Limit.
        /// </summary>
        public int Level, mainasusyutudai;
        /// <summary>
        /// Calculation_Type true keeps every row added. When it is false, each row after the first
        /// has an even chance of being subtracted.
        /// </summary>
        public bool Calculation_Type, Number_Balance;
        /// <summary>
        /// kuriagari picks the carry rule: 0 rejects any carry that kuriagari_check counts, and 2
        /// needs one on marked question numbers and none on the others. kutisu is the number of
        /// rows, and ketasu[1] to ketasu[kutisu] give each row's place count.
        /// </summary>
        public int kuriagari, kutisu, mondai_bangou;
        public bool Set_all_at_once;
        public int Questiontype, Questiontype_num, autostart, Questiontype_count;
        /// <summary>
        /// totyu_kotae is the running total of the rows accepted so far in the current attempt, and
        /// the category lookups read its digits.
        /// </summary>
        int kuriagari_count, totyu_kotae, mainasu_count, kotae;

        /// <summary>
        /// Verdict of the current attempt in Not_Limit and free_Limit. Each check can only clear
        /// it, and the attempt repeats while it is false.
        /// </summary>
        bool mondai_ok;

        //入力された問題設定を文字型配列で保持する
        public string[,,] mondai_setting = new string[11, 31, 5];
        public string[,] mondai_setting_use = new string[31, 6];
        public string[] mondai_name = new string[11];

        //乱列繰上りをしやすい番号をBool型配列で保持
        public bool[] bunrui46_7_10 = new bool[16];

        //問題をセットするクラスへ送る変数
        public QuestionSetting Settings;

        /// <summary>
        ///現在出題中の問題を格納するフィールド
        /// </summary>
        Question _currentQuestion;

        /// <summary>
        ///一問前の問題を格納するフィールド
        /// </summary>
        Question _previusQuestion;


        /// <summary>
        /// 連続問題か否か
        /// </summary>
        public bool IsSerailQuestionMode;

        /// <summary>
        /// 1問ずつの解答表示か否か
        /// </summary>
        public bool IsDisplayOneAnswerMode;
        /// <summary>
        /// 2016/9/27ticket＃209問題再表示
        /// </summary>
        public bool IsQuestionAgin;
        /// <summary>
        /// 2016/9/27ticket＃209
        /// </summary>
        public bool IsAnswerDisplayFirstTime = true;



        //桁数を保持する変数配列宣言　＊問題設定で１２の時に使用
        public int[] ketasu = new int[31];

        //繰り上がり計算を回避するような単位を定義
        bool[] kasan_bunrui_must = new bool[47];
        /// <summary>
        /// Must flags, indexed by category number, mark a category that has to appear at least
        /// once, as tested by must_check. Whichever flags allow a category without requiring it.
        /// </summary>
        bool[] genzan_bunrui_must = new bool[47];

        /// <summary>
        /// hantei and mainasuhantei accept a digit when either flag of its category is set. The
        /// subtraction pair is assigned only in ReadSetting, so subtracted digits are limited to
        /// categories 11 and 21 to 23.
        /// </summary>
        bool[] kasan_bunrui_Whichever = new bool[47];
        bool[] genzan_bunrui_Whichever = new bool[47];


        /// <summary>
        /// Addition category indexed by [digit of the running total at that place, digit added]. A
        /// running digit of 3 with 4 added reads row 3, column 4, which is 32. Adding 0 gives 11 in
        /// every row. The lookup uses only the total's digit at the same place.
        /// </summary>
        int[,] kasan_bunrui = new int[,] {

			{11,21,21,21,21,22,23,23,23,23},
			{11,21,21,21,31,22,23,23,23,41},
			{11,21,21,31,32,22,23,23,41,42},
			{11,21,31,32,32,22,23,41,42,42},
			{11,31,32,32,32,22,41,42,42,42},

			{11,21,21,21,21,43,46,46,46,46},
			{11,21,21,21,44,43,46,46,46,42},
			{11,21,21,44,45,43,46,46,42,42},
			{11,21,44,45,45,43,46,42,42,42},
			{11,44,45,45,45,43,42,42,42,42}

		};

        /// <summary>
        /// Subtraction category indexed by [digit of the running total at that place, digit taken
        /// away]. A running digit of 0 with 5 taken away reads row 0, column 5, which is 43. Taking
        /// away 0 gives 11 in every row.
        /// </summary>
        int[,] genzan_bunrui = new int[,]{

			{11,44,44,44,44,43,41,41,41,41},//途中経過の桁が０の時、
			{11,21,45,45,45,43,46,42,42,42},
			{11,21,21,45,45,43,46,46,42,42},
			{11,21,21,21,45,43,46,46,46,42},
			{11,21,21,21,21,43,46,46,46,46},

			{11,31,31,31,31,22,42,42,42,42},//途中経過の桁が５の時、
			{11,21,32,32,32,22,23,42,42,42},
			{11,21,21,32,32,22,23,23,42,42},
			{11,21,21,21,32,22,23,23,23,42},
			{11,21,21,21,21,22,23,23,23,23}

		};
        /// <summary>
        /// Per-category tallies for the whole question. Bunrui_Count fills them, and must_check and
        /// the level checks in Not_Limit read them.
        /// </summary>
        int[] kasan_bunrui_count = new int[47];
        int[] genzan_bunrui_count = new int[47];

        //減算の分類に当てはまるかどうかを判定する
        bool mainasuhantei(int kuti, int gyo, int suuzi)
        {
            int bunrui_num = 0;
            // For example, a running digit of 7 minus 3 gives genzan_bunrui[7,3] = 32, which is
            // never allowed for subtraction, so 3 is redrawn there. A running digit of 7 minus 2
            // gives 21 and passes.
            bunrui_num = genzan_bunrui[totyu_kotae_bunkai[gyo], suuzi];//問題設定を判別して、当てはまったパターンでのみ問題作成。
            bool bunrui_ok;
            if (genzan_bunrui_must[bunrui_num])//分類内にあるかどうか
            {
                bunrui_ok = true;
            }
            else if (genzan_bunrui_Whichever[bunrui_num])
            {
                bunrui_ok = true;
            }
            else{ bunrui_ok = false; }

            return bunrui_ok;
        }
        /// <summary>
        /// Digits of each row by [row 1 to 30, place 1 to 20], with place 1 as the units. Unused
        /// places stay 0, and the sums of row values rely on that.
        /// </summary>
        int[,] sakusei_suuzi = new int[31, 21];//生成した数字を入れる
        /// <summary>
        /// Signed value of each row, rebuilt in CreateQuestion from sakusei_suuzi and compared
        /// there with kako_mondai.
        /// </summary>
        int[] mondai = new int[31];//生成した数字とその-の情報を入れる
        /// <summary>
        /// Digits of a running total with the units at index 1, filled from its decimal string.
        /// </summary>
        int[] totyu_kotae_bunkai = new int[31];//現時点での計算の途中経過
        bool[] genzan = new bool[31];//-のマイナスフラグ
        /// <summary>
        /// Digit pool in which true means the digit is still free. Accepted digits are removed, so
        /// digits spread over the rows until the pool runs out and is refilled.
        /// </summary>
        bool[] suuzi = new bool[10];//同じ数が被ることの防止
        /// <summary>
        /// Per-digit counts over the placed rows, used by the rule that requires a zero and by the
        /// replacement limits.
        /// </summary>
        int[] count_suuzi = new int[10];//出現した数の数
        /// <summary>
        /// Digits that a replacement may still bring in. Each replacement removes its own digit
        /// from this set.
        /// </summary>
        bool[] change_suuzi_check = new bool[10];//変更可能な数

        private void must_check()
        {
            // This only clears mondai_ok, so the caller sets it true first.
            for (int bunrui = 1; bunrui <= 46; bunrui++)
            {
                // For example, levels 11 and 12 require one of 31, 32 or 41 to 45. If Bunrui_Count
                // never met it, the attempt is rejected.
                if (kasan_bunrui_must[bunrui] && kasan_bunrui_count[bunrui] == 0)
                {
                    mondai_ok = false;
                }
                if (genzan_bunrui_must[bunrui] && genzan_bunrui_count[bunrui] == 0)
                {
                    mondai_ok = false;
                }
            }
        }

        //その口の分類数をカウントする
        private void Bunrui_Count()
        {
            // Replays rows in order, so each digit is classified against the running total before
            // its row. A total below zero, which the zeroed units of levels 5 to 7 can bring, makes
            // the question be made again.
            for (int i = 1; i <= 46; i++)
            {
                kasan_bunrui_count[i] = 0;
                genzan_bunrui_count[i] = 0;
            }
            totyu_kotae = 0;//計算途中の途中経過を足していく、初期化
            for (int kuti = 1; kuti <= kutisu; kuti++)
            {
                for (int i = 1; i <= 20; i++)
                {
                    totyu_kotae_bunkai[i] = 0;//値をリセットしておく
                }
                // For example, a total of 47 gives build "47", so index 2 gets 4 and index 1 gets
                // 7.
                string build = totyu_kotae.ToString();  //途中経過を桁ごとに取り出す
                for (int i = 1; i <= build.Length; i++)
                {
                    totyu_kotae_bunkai[build.Length + 1 - i] = int.Parse(build.Substring((i - 1), 1));//途中経過を桁ごとに分解して途中経過配列に保存する
                }

                for (int i = 1; i <= ketasu[kuti]; i++)
                {
                    if (!genzan[kuti])
                    {
                        // Each place is classified against the total's digit at that place, as
                        // hantei did during the draws. The recount still matters because the
                        // zeroing for levels 5 to 7 happens after the draws.
                        kasan_bunrui_count[kasan_bunrui[totyu_kotae_bunkai[i], sakusei_suuzi[kuti, i]]] = kasan_bunrui_count[kasan_bunrui[totyu_kotae_bunkai[i], sakusei_suuzi[kuti, i]]] + 1;
                    }
                    else if (genzan[kuti])
                    {
                        genzan_bunrui_count[genzan_bunrui[totyu_kotae_bunkai[i], sakusei_suuzi[kuti, i]]] = genzan_bunrui_count[genzan_bunrui[totyu_kotae_bunkai[i], sakusei_suuzi[kuti, i]]] + 1;
                    }
                }

                for (int i = 1; i <= ketasu[kuti]; i++)//演算の結果を途中経過に足していく
                {
                    if (!genzan[kuti])
                    {
                        // The total moves only after all of this row's places are classified, so
                        // every place of a row is judged against the total before that row.
                        totyu_kotae = totyu_kotae + sakusei_suuzi[kuti, i] * (int)Math.Pow(10, i - 1);//生成した数字を前の途中経過に足す。
                    }
                    else if (genzan[kuti])
                    {
                        totyu_kotae = totyu_kotae - sakusei_suuzi[kuti, i] * (int)Math.Pow(10, i - 1);
                    }
                }
                if (totyu_kotae < 0) { mondai_ok = false; return; }
            }

        }

        // True when places 1 to places of every row that Next(2, kutisu) can give, 2 to
        // kutisu - 1 or 2 alone, are 0, so a replacement, which skips a 0, has no digit to change.
        bool Middle_Places_All_Zero(int places)
        {
            return Enumerable.Range(2, kutisu - 2).DefaultIfEmpty(2).All(k => Enumerable.Range(1, places).All(g => sakusei_suuzi[k, g] == 0));
        }

        //加算の分類に当てはまるかどうかを判定する
        bool hantei(int kuti, int gyo, int suuzi)
        {
            int bunrui_num = 0;
            // For example, a running digit of 3 and candidate 4 give kasan_bunrui[3,4] = 32, which
            // is accepted only when Settei_Reset turned 32 on for this level. Candidate 0 always
            // gives 11, which ReadSetting allows.
            bunrui_num = kasan_bunrui[totyu_kotae_bunkai[gyo], suuzi];//問題設定を判別して、当てはまったパターンでのみ問題作成。
            bool bunrui_ok;
            if (kasan_bunrui_must[bunrui_num])//分類内にあるかどうか
            {
                bunrui_ok = true;
            }
            else if (kasan_bunrui_Whichever[bunrui_num])
            {
                bunrui_ok = true;
            }
            else{ bunrui_ok = false; }

            return bunrui_ok;
        }


        //繰り上がりチェック
        //今の状態は１桁目で繰り上がりチェックが入っているので、ここに最後の数を入れたあと、繰り上がりが起こっていないかどうか調べることで、１桁目が入るときに繰り上がるかどうかを判定する
        bool kuriagari_check(int kuti, int gyo, int suuzi)
        {
            // Sums the rows before kuti, then this row's places above gyo, then adds the candidate
            // at gyo, returning false whenever a partial total is below 0. It splits the totals
            // before and after the candidate into a five part and a one part per place. A carry is
            // counted when a place's part changes while the five part of the next place up also
            // changes.
            string build = ""; //数を桁ごとに分解するときのBufferに使用
            int[] koremade_wake1 = new int[21];//分解した数字をとりあえず格納
            int[] koremade_wake2 = new int[21];//今の数字を加えて分解した数字をとりあえず格納
            int[,] kako_muti1_wake = new int[21, 2];//分解した数字を五珠と一珠に分けて格納 kako_muti1_wake[桁の位置, [0]=一珠 [1]=五珠]
            int[,] kako_muti2_wake = new int[21, 2];//今の数字を加えて分解した数字を五珠と一珠に分けて格納
            int kuriage_suu = 0;//繰り上がりしたかどうかの判定に使用
            int muti = 0;
            int i = 1;
            for (i = 1; i <= 20; i++)
            {
                koremade_wake1[i] = 0;//数を桁ごとに分解する配列をリセットしておく
                koremade_wake2[i] = 0;
            }
            muti = 0;

            //この口より前の口を全部足し合わせる
            i = 1;
            // Lower places of this row are left out because they are drawn after this one. The
            // whole-question checks call it for each place from the top, so each call sees a
            // longer prefix of the row.
            for (i = 1; i <= kuti - 1; i++)
            {
                for (int j = 1; j <= ketasu[i]; j++)
                {
                    if (!genzan[i])
                    {
                        muti = muti + sakusei_suuzi[i, j] * (int)Math.Pow(10, j - 1);
                    }
                    else if (genzan[i])
                    {
                        muti = muti - sakusei_suuzi[i, j] * (int)Math.Pow(10, j - 1);
                    }
                }
            }
            if (muti < 0)
            {
                return false;
            }
            for (i = ketasu[kuti]; gyo + 1 <= i; i--)//この口のすでに計算された分
            {
                if (!genzan[kuti])
                {
                    muti = muti + sakusei_suuzi[kuti, i] * (int)Math.Pow(10, i - 1);//今生成した数よりは上の位はすでに計算されたものが入る
                }
                else if (genzan[kuti])
                {
                    muti = muti - sakusei_suuzi[kuti, i] * (int)Math.Pow(10, i - 1);
                }
            }
            if (muti < 0)
            {
                return false;
            }
            build = muti.ToString();
            for (i = 1; i <= build.Length; i++)
            {
                koremade_wake1[build.Length + 1 - i] = int.Parse(build.Substring((i - 1), 1));//欲しい口の途中計算数を桁ごとに分解する。
            }

            //今生成した数字を加える
            if (!genzan[kuti])
            {
                muti = muti + suuzi * (int)Math.Pow(10, gyo - 1);
            }
            else if (genzan[kuti])
            {
                muti = muti - suuzi * (int)Math.Pow(10, gyo - 1);
            }
            if (muti < 0)
            {
                return false;
            }
            build = muti.ToString();
            for (i = 1; i <= build.Length; i++)
            {
                koremade_wake2[build.Length + 1 - i] = int.Parse(build.Substring((i - 1), 1));//欲しい口の途中計算数を桁ごとに分解する。
            }



            kuriage_suu = 0;
            for (i = 1; i <= 20; i++)
            {
                // A digit above 4 splits into 5 plus the rest, so 7 gives five part 5 and one part
                // 2, and 3 gives five part 0 and one part 3.
                if (koremade_wake1[i] > 4) { kako_muti1_wake[i, 1] = 5; kako_muti1_wake[i, 0] = koremade_wake1[i] - 5; }
                else { kako_muti1_wake[i, 1] = 0; kako_muti1_wake[i, 0] = koremade_wake1[i]; }

                if (koremade_wake2[i] > 4) { kako_muti2_wake[i, 1] = 5; kako_muti2_wake[i, 0] = koremade_wake2[i] - 5; }
                else { kako_muti2_wake[i, 1] = 0; kako_muti2_wake[i, 0] = koremade_wake2[i]; }
            }
            for (i = 1; i <= 20; i++)
            {//位が変わった所で次の位も変わっていれば繰り上がりとして数える
                // For example, 47 plus 3 at the units gives 50. The units go from (5,2) to (0,0)
                // and the tens from (0,4) to (5,0), so both tests count at place 1 and the result
                // is true. For 9 plus 1 giving 10, the five part of the tens stays 0, so nothing
                // is counted and the result is false.
                if (kako_muti1_wake[i, 1] != kako_muti2_wake[i, 1] && kako_muti1_wake[i + 1, 1] != kako_muti2_wake[i + 1, 1])
                {
                    kuriage_suu = kuriage_suu + 1;
                }
                if (kako_muti1_wake[i, 0] != kako_muti2_wake[i, 0] && kako_muti1_wake[i + 1, 1] != kako_muti2_wake[i + 1, 1])
                {
                    kuriage_suu = kuriage_suu + 1;
                }
            }
            if (kuriage_suu <= 0) { return false; }//繰り上がりが起こっていなかったらfalseを返す
            return true;
        }

        /// 過去の問題リスト作成用＊問題の中に同じものが出たら作り直す。
        double[,] kako_mondai = new double[16, 31];//作った問題を保存する配列
        /// <summary>
        /// Indexed by question number 1 to 15. true means that question must contain a carry when
        /// kuriagari is 2.
        /// </summary>
        private bool[] kuriagarimondai = new bool[16];

        //２　分類　それぞれに最低一つ分類を作るロジックを設定できる
        void ReadSetting()
        {
            // Categories 11 and 21 to 23 stay allowed for both operations. Of 31 to 46, only the
            // addition flags are turned back on later, by Settei_Reset.
            kasan_bunrui_Whichever[11] = true;//1,1
            genzan_bunrui_Whichever[11] = true;//1,1
            kasan_bunrui_must[11] = false;//1,1
            genzan_bunrui_must[11] = false;//1,1

            for (int i = 21; i <= 23; i++)
            {
                kasan_bunrui_Whichever[i] = true;
                genzan_bunrui_Whichever[i] = true;
                kasan_bunrui_must[i] = false;
                genzan_bunrui_must[i] = false;
            }
            for (int i = 31; i <= 33; i++)
            {
                kasan_bunrui_Whichever[i] = false;
                genzan_bunrui_Whichever[i] = false;
                kasan_bunrui_must[i] = false;
                genzan_bunrui_must[i] = false;
            }
            for (int i = 41; i <= 46; i++)
            {
                kasan_bunrui_Whichever[i] = false;
                genzan_bunrui_Whichever[i] = false;
                kasan_bunrui_must[i] = false;
                genzan_bunrui_must[i] = false;
            }


        }

        void Settei_Reset()
        {//問題作成前の値の初期化

            // Runs before every attempt, so per-level choices such as the required category for
            // levels 11 and 12 are drawn again each time.
            totyu_kotae = 0;  //計算途中の途中経過
            for (int i = 1; i <= 30; i++)
            {
                totyu_kotae_bunkai[i] = 0;  //計算途中の途中経過を桁ごとに分解した物を入れておく
                mondai[i] = 0;
                for (int j = 1; j <= 20; j++)
                {
                    sakusei_suuzi[i, j] = 0;  //生成した数を入れる
                }
            }

            kuriagari_count = 0;
            for (int o = 0; o <= 9; o++)  //数が被ることの防止のためのフィールド＿⓪から９
            {
                // Refills the digit pool, so each attempt starts with all ten digits free.
                suuzi[o] = true;
            }
            //必ず出したい分類のチェック初期化

            for (int i = 31; i <= 46; i++)
            {
                kasan_bunrui_Whichever[i] = false;
                kasan_bunrui_must[i] = false;
            }
            if (Level == 12 || Level == 11)
            {
                //ランダムで分類31～32か分類41～45を抽出
                System.Random rd = new System.Random();
                // Levels 11 and 12 require exactly one category: with even odds either 31 or 32,
                // or one of 41 to 45. None of 31 to 46 is merely allowed, so every other digit
                // must fall in 11 or 21 to 23.
                int a = rd.Next(0, 2);
                if (a == 0)
                {
                    // Next(1, 3) gives 1 or 2, so the category is 31 or 32. Next(1, 6) below gives
                    // 41 to 45.
                    a = rd.Next(1, 3);//１|２の２つの乱数
                    a = a + 30;
                    kasan_bunrui_must[a] = true;
                    return;
                }
                else if (a == 1)
                {
                    a = rd.Next(1, 6);
                    a = a + 40;
                    kasan_bunrui_must[a] = true;
                    return;
                }

            }
            else if (Level == 10 || Level == 9 || Level == 8)
            {
                //乱列繰上り
                if (bunrui46_7_10[mondai_bangou])
                {
                    // When the marker is not set, 46 is not even allowed, since the loop above
                    // cleared it. Categories 31 to 45 are allowed either way.
                    kasan_bunrui_must[46] = true;
                }
                else
                {
                    kasan_bunrui_must[46] = false;
                }

                for (int i = 31; i <= 45; i++)
                {
                    kasan_bunrui_Whichever[i] = true;
                }
                return;
            }
            else if (Level < 8)
            {
                //基本レベルではすべての繰り上がりを出現させる
                for (int i = 31; i <= 46; i++)
                {
                    // Levels below 8 allow every category from 31 to 46 without requiring any.
                    kasan_bunrui_Whichever[i] = true;
                }
                return;
            }
            else if (Level > 20)
            {
                for (int i = 31; i <= 46; i++)
                {
                    // Levels above 20 get the same allowance. Levels 13 to 20 match no branch, so
                    // only 11 and 21 to 23 remain for them.
                    kasan_bunrui_Whichever[i] = true;
                }
            }

        }


        //使える数がなくなった時は全て使えるように戻す
        void suuzi_reset_check()
        {
            // The flag turns true at the first digit from 1 to 9 still in the pool and stays true.
            // A refill of all ten digits happens at any j reached before that.
            bool suuzi_update_check = false;

            for (int j = 1; j <= 9; j++)
            {
                if (suuzi[j]) { suuzi_update_check = true; }
                if (!suuzi_update_check)
                {
                    for (int o = 0; o <= 9; o++) { suuzi[o] = true; }//false値が消えると戻す
                }
            }
        }


        //問題作成
        void Not_Limit()
        {
            // Each pass of the outer loop is one attempt at a whole question. A failed check
            // clears mondai_ok, and everything is drawn again from Settei_Reset.
            bool suuzi_update_check = true;//使える数がなくなったかどうか

            do
            {
                Settei_Reset();

                mondai_ok = true;

                // saisetei_count counts abandoned row attempts across the whole question. At 30
                // the question restarts.
                int saisetei_count = 0;
                int kouho_suuzi = 0;
                System.Random rd3 = new System.Random();  //乱数用

                for (int kuti = 1; kuti <= kutisu; kuti++)
                {
                    // Each row starts as an addition, and the first row is never subtracted, so
                    // the running total starts positive.
                    genzan[kuti] = false;  //-のマイナスフラグ

                    bool saisetei = true;
                    do
                    {
                        saisetei = true;

                        //減算フラグ
                        if (!Calculation_Type && kuti != 1)
                        {
                            // Next(0, 2) gives 0 or 1, so a row after the first is subtracted half
                            // of the time.
                            kouho_suuzi = rd3.Next(0, 2);
                            if (kouho_suuzi == 0)
                            {
                                genzan[kuti] = true;
                            }
                            else
                            {
                                genzan[kuti] = false;
                            }

                        }

                        string build;

                        // The row's places and the digit array of the total are cleared on each
                        // try, so leftovers from a failed try never reach hantei or the sums.
                        for (int i = 1; i <= 20; i++) { totyu_kotae_bunkai[i] = 0; sakusei_suuzi[kuti, i] = 0; }//初期化
                        //途中経過を桁ごとに分解して途中過程配列に保存する
                        build = totyu_kotae.ToString();
                        for (int i = 1; i <= build.Length; i++)
                        {
                            // For example, a running total of 305 puts 3 at index 3, 0 at index 2
                            // and 5 at index 1, the place order that hantei reads.
                            totyu_kotae_bunkai[build.Length + 1 - i] = int.Parse(build.Substring((i - 1), 1));
                        }

                        //上の桁から順に数字を入れる
                        for(int keta = ketasu[kuti]; keta >= 1; --keta)
                        {
                            int draw_count = 0;//無限ループを防止の為のやつ
                            bool suuauto = true;
                            do
                            {
                                suuauto = true;
                                draw_count++;
                                // After 50 draws this digit is given up, the row is tried again
                                // from scratch and saisetei_count grows. The last candidate is
                                // stored only until that retry.
                                if (draw_count > 50)
                                {
                                    suuauto = false; saisetei = false;
                                    saisetei_count++;
                                    break;
                                }
                                do
                                {
                                    suuzi_update_check = true;
                                    // Only digits 1 to 9 are checked, so the pool is refilled once
                                    // they are all used, even if 0 is still free.
                                    for (int i = 1; i < 10; i++) { if (suuzi[i]) { suuzi_update_check = false; break; } }//使える数が残っているか
                                    if (suuzi_update_check) { for (int i = 0; i < 10; i++) { suuzi[i] = true; } }//使える数がなければ全て戻す
                                    //　最上位は０を出さない
                                    if (keta == ketasu[kuti] || Level == 7 || Level == 6 || Level == 5)
                                    {
                                        // Next(1, 10) gives 1 to 9, so a row's top place is never
                                        // 0 and every row keeps the place count that ketasu gives.
                                        // Levels 5 to 7 draw every place this way.
                                        kouho_suuzi = rd3.Next(1, 10);
                                    }
                                    else { kouho_suuzi = rd3.Next(0, 10); }
                                } while (!suuzi[kouho_suuzi]);

                                //分類に当てはまらなかったのでやり直し
                                if (!genzan[kuti])
                                {
                                    // The candidate is judged against the running total's digit at
                                    // this place, using the table for the row's operation.
                                    suuauto = hantei(kuti, keta, kouho_suuzi);
                                }
                                else if (genzan[kuti])
                                {
                                    suuauto = mainasuhantei(kuti, keta, kouho_suuzi);
                                }

                                //作った数字が全部を合わせた時に繰り上がりが起こらないかチェック
                                if (suuauto && kuriagari == 0 && kuriagari_check(kuti, keta, kouho_suuzi))
                                {
                                    suuauto = false;
                                }

                                //横列の数が４すくみにならにように調整
                                if (kuti > 1)
                                {
                                    // The same digit may not sit at this place in the row above,
                                    // at the next higher place of this row, or, for the units, at
                                    // this row's top place. A 3-place row whose units equal its
                                    // hundreds is therefore refused.
                                    if (sakusei_suuzi[kuti - 1, keta] == kouho_suuzi) { suuauto = false; }
                                }
                                if (keta != ketasu[kuti])
                                {
                                    if (sakusei_suuzi[kuti, keta + 1] == kouho_suuzi) { suuauto = false; }
                                }
                                if (keta == 1)
                                {
                                    if (sakusei_suuzi[kuti, ketasu[kuti]] == kouho_suuzi) { suuauto = false; }
                                }

                                if (suuauto) { suuzi[kouho_suuzi] = false; }  //ここまで条件を満たしたら点灯

                            } while (!suuauto);
                            sakusei_suuzi[kuti, keta] = kouho_suuzi;
                            suuzi[kouho_suuzi] = false;  //これでその数を消す　グレー
                        }
                        // The row is tried on a copy of the total, so a row that would take the
                        // total below 0 is redrawn without changing totyu_kotae.
                        int kuti_total = totyu_kotae; //この番号の計算途中経過に足していく
                        for (int i = 1; i <= ketasu[kuti]; i++)
                        {
                            if (!genzan[kuti])
                            {
                                kuti_total = kuti_total + sakusei_suuzi[kuti, i] * (int)Math.Pow(10, i - 1);
                            }
                            else if (genzan[kuti])
                            {
                                kuti_total = kuti_total - sakusei_suuzi[kuti, i] * (int)Math.Pow(10, i - 1);
                            }
                        }
                        if (kuti_total < 0)
                        {
                            saisetei = false;  //マイナスは除いているので除外処理をする
                        }
                        if (saisetei_count >= 30)
                        {
                            mondai_ok = false;
                            break;
                        }

                    } while (!saisetei);
                    if (mondai_ok)
                    {
                        // Only an accepted row moves the running total, which later rows are
                        // classified and checked against.
                        for (int i = 1; i <= ketasu[kuti]; i++)//演算の結果を途中経過に足していく
                        {
                            if (!genzan[kuti])
                            {
                                totyu_kotae = totyu_kotae + sakusei_suuzi[kuti, i] * (int)Math.Pow(10, i - 1);
                            }
                            else if (genzan[kuti])
                            {
                                totyu_kotae = totyu_kotae - sakusei_suuzi[kuti, i] * (int)Math.Pow(10, i - 1);
                            }
                        }
                    }
                    else if (!mondai_ok) { break; }//「生成しなおす可能性」を「入力し直し」に

                }

                if (mondai_ok)
                {
                    // Level 7 zeroes the units digit of two of rows 1 to 3. Level 6 zeroes one of
                    // rows 1 to 3, and Level 5 one of rows 1 to 4. Those digits were drawn from 1
                    // to 9, so these are the only zeros, and the recount and carry checks below
                    // see the change. The recount also makes the question again if a running
                    // total now goes below zero.
                    if (Level == 7)
                    {
                        System.Random rd5 = new System.Random();
                        int random_kuti = rd5.Next(1, 4);  //乱数の宣言
                        for (int kuti = 1; kuti <= 3; kuti++)
                        {
                            if (kuti != random_kuti)
                            {
                                sakusei_suuzi[kuti, 1] = 0;
                            }
                        }
                    }
                    else if (Level == 6)
                    {
                        System.Random rd5 = new System.Random();
                        int random_kuti = rd5.Next(1, 4);  //乱数の宣言
                        sakusei_suuzi[random_kuti, 1] = 0;
                    }
                    else if (Level == 5)
                    {
                        System.Random rd5 = new System.Random();  //乱数の宣言
                        int random_kuti = rd5.Next(1, 5);
                        sakusei_suuzi[random_kuti, 1] = 0;
                    }
                }



                if (mondai_ok)
                {
                    Bunrui_Count();
                    must_check(); //必ず出したい分類が出ているかのチェック
                }



                if (mondai_ok)
                {
                    //色々な必須条件があるのでそれに基づいて処理
                    if (Level > 10 && Level < 20)  //通常練習帳＋基本レベル
                    {
                        // Levels 11 to 19 allow each addition category from 31 to 46 at most once,
                        // so for levels 11 and 12 the required category appears exactly once.
                        for (int i = 31; i <= 46; i++)
                        {
                            if (kasan_bunrui_count[i] > 1)
                            {
                                //変な所が複数回こらないように調整する
                                mondai_ok = false;
                            }
                        }
                    }
                    else if (Level == 10 || Level == 9)
                    {
                        //特設乱列繰り上がり練習レベル
                        if (bunrui46_7_10[mondai_bangou])
                        {
                            // A marked question in levels 9 and 10 needs category 46 exactly once.
                            // Settei_Reset already kept 46 out of unmarked ones.
                            if (kasan_bunrui_count[46] != 1) { mondai_ok = false; }
                        }
                    }
                    else if (Level == 8)
                    {
                        //特設乱列繰り上がり練習レベル
                        if (bunrui46_7_10[mondai_bangou])
                        {
                            // Level 8 accepts one or two occurrences of 46 on a marked question.
                            if (kasan_bunrui_count[46] > 2) { mondai_ok = false; }
                            if (kasan_bunrui_count[46] == 0) { mondai_ok = false; }
                        }

                    }
                }




                if (mondai_ok)
                {
                    for (int i = 0; i <= 9; i++)
                    {
                        count_suuzi[i] = 0;
                    }
                    for (int kuti = 1; kuti <= 15; kuti++)
                    {
                        for (int gyo = 1; gyo <= 20; gyo++)
                        {
                            count_suuzi[sakusei_suuzi[kuti, gyo]] = 0;
                        }
                    }
                    //初期化
                    for (int i = 0; i <= 9; i++) { change_suuzi_check[i] = true; }
                    //出現した数を数える
                    for (int kuti = 1; kuti <= kutisu; kuti++)
                    {
                        // Counts each digit over the real places of the real rows, so rows 52 and
                        // 17 give one each of 5, 2, 1 and 7.
                        for (int gyo = 1; gyo <= ketasu[kuti]; gyo++)
                        {
                            count_suuzi[sakusei_suuzi[kuti, gyo]] = count_suuzi[sakusei_suuzi[kuti, gyo]] + 1;
                        }
                    }

                    if (mondai_ok)
                    {
                        // Levels below 4 and above 20 need at least one 0 among the digits, or the
                        // question is made again.
                        if (Level < 4 || Level > 20)
                        {
                            if (count_suuzi[0] == 0)
                            {
                                mondai_ok = false;
                            }
                        }
                    }
                }



                //数からランダムで一つ変更する
                if (mondai_ok)
                {
                    //変更可能な数にフラグ
                    for (int i = 0; i <= 9; i++)
                    {

                        // A digit already used more than twice at Level 1, or more than three
                        // times at Level 27, may not be brought in by a replacement.
                        if (Level == 1 && count_suuzi[i] > 2) { change_suuzi_check[i] = false; }
                        if (Level == 27 && count_suuzi[i] > 3) { change_suuzi_check[i] = false; }

                    }
                    if (Level == 1)
                    {

                        // Makes one or two replacements on the units place of a middle row.
                        // Next(2, kutisu) gives 2 to kutisu - 1, or 2 when kutisu is 2, so rows
                        // kuti - 1 and kuti + 1 exist. The new digit must differ from the old one and
                        // its neighbours, the old one must not be 0, and each replacement blocks
                        // its digit for the next. If all those units are 0, the question is made
                        // again.
                        // These edits run after the category checks, so only the carry and row
                        // checks below see them.
                        int tansaku = rd3.Next(1, 3);
                        for (int i = 1; i <= tansaku; i++)
                        {
                            kouho_suuzi = 0;
                            int kuti = 0;
                            int gyo = 1;
                            if (Middle_Places_All_Zero(1)) { mondai_ok = false; break; }

                            do
                            {
                                rd3 = new Random();
                                kouho_suuzi = rd3.Next(0, 10);
                                kuti = rd3.Next(2, kutisu);

                            } while (
                                (sakusei_suuzi[kuti, gyo] == kouho_suuzi)
                                ||
                                (change_suuzi_check[kouho_suuzi] == false)
                                ||
                                (sakusei_suuzi[kuti + 1, gyo] == kouho_suuzi)
                                ||
                                (sakusei_suuzi[kuti - 1, gyo] == kouho_suuzi)
                                ||
                                (sakusei_suuzi[kuti, gyo + 1] == kouho_suuzi)
                                ||
                                (sakusei_suuzi[kuti, gyo] == 0)//0が来ている所は除く
                               );
                            // The digit just brought in is blocked for any further replacement, so
                            // two replacements always bring different digits.
                            change_suuzi_check[kouho_suuzi] = false;
                            sakusei_suuzi[kuti, gyo] = kouho_suuzi;
                        }
                    }
                    if (Level > 20)
                    {  //特設複合数練習の時

                        // Next(1, 3) makes one or two replacements. gyo comes from Next(1, 2),
                        // which is 1 every time, so only units change, and the new digit must also
                        // differ from the row's hundreds digit.
                        int tansaku = rd3.Next(1, 3);
                        for (int i = 1; i <= tansaku; i++)
                        {
                            kouho_suuzi = 0;
                            int kuti = 0;
                            int gyo = 0;
                            if (Middle_Places_All_Zero(1)) { mondai_ok = false; break; }

                            do
                            {
                                rd3 = new Random();
                                kouho_suuzi = rd3.Next(0, 10);
                                kuti = rd3.Next(2, kutisu);
                                gyo = rd3.Next(1, 2);

                            } while (
                                (sakusei_suuzi[kuti, gyo] == kouho_suuzi)
                                ||
                                (change_suuzi_check[kouho_suuzi] == false)
                                ||
                                (sakusei_suuzi[kuti + 1, gyo] == kouho_suuzi)
                                ||
                                (sakusei_suuzi[kuti - 1, gyo] == kouho_suuzi)
                                ||
                                (sakusei_suuzi[kuti, gyo + 1] == kouho_suuzi)
                                ||
                                (sakusei_suuzi[kuti, gyo] == 0 || sakusei_suuzi[kuti, gyo + 1] == kouho_suuzi)
                                ||
                                (sakusei_suuzi[kuti, 3] == kouho_suuzi)
                               );
                            change_suuzi_check[kouho_suuzi] = false;
                            sakusei_suuzi[kuti, gyo] = kouho_suuzi;
                        }

                    }
                }



                //もし繰り上がり問題の時は
                if (mondai_ok)
                {
                    //繰り上がりを含む問題の時
                    if (kuriagari == 2 && kuriagarimondai[mondai_bangou] && mondai_ok)
                    {
                        // When kuriagari is 2 and this question number is marked, rows 2 onward
                        // are scanned place by place from the top, and the question is kept only
                        // if some place shows a carry.
                        bool kuriagari_seityou = false;//繰り上がりを見つけたかどうかのbool値
                        for (int kuti = 2; kuti <= kutisu; kuti++) //二番目以降
                        {
                            for (int gyo = ketasu[kuti]; 1 <= gyo; gyo--)
                            {
                                if (kuriagari_check(kuti, gyo, sakusei_suuzi[kuti, gyo]))//繰り上がり
                                {
                                    kuriagari_seityou = true;
                                    break;
                                }
                            }
                            if (kuriagari_seityou) { break; }
                        }
                        if (!kuriagari_seityou) { mondai_ok = false; }  //繰り上がり必要と出て　生成数に繰り上がりない
                    }
                        //繰り上がりを含まない問題の時
                    else if (kuriagari == 2 && !kuriagarimondai[mondai_bangou] && mondai_ok)
                    {
                        // With kuriagari 2 and an unmarked number, no place of rows 2 onward may
                        // show a carry. The kuriagari 0 branch below repeats this test, and both
                        // now also cover the zeroing and the replacements made after the draws.
                        for (int kuti = 2; kuti <= kutisu; kuti++)
                        {
                            for (int gyo = ketasu[kuti]; 1 <= gyo; gyo--)
                            {
                                if (kuriagari_check(kuti, gyo, sakusei_suuzi[kuti, gyo]))
                                {
                                    mondai_ok = false;
                                    break;
                                }
                            }
                            if (!mondai_ok) { break; }//繰り上がりが不要と出て
                        }
                    }
                    else if (kuriagari == 0 && mondai_ok)
                    {
                        for (int kuti = 2; kuti <= kutisu; kuti++)
                        {
                            for (int gyo = ketasu[kuti]; 1 <= gyo; gyo--)
                            {
                                if (kuriagari_check(kuti, gyo, sakusei_suuzi[kuti, gyo]))
                                {
                                    mondai_ok = false;
                                    break;
                                }
                            }
                            if (!mondai_ok) { break; }
                        }
                    }
                }




                //
                //
                ////本に明記されているものの確認
                //
                //
                if (Level != 7 && Level != 6 && Level != 5)
                {
                    // Except at levels 5 to 7, each row is compared with the next one. A one-place
                    // row may not share its units with the next row. A longer row may not repeat
                    // the next row's digit at the same place or its own next lower place, so rows
                    // 58 and 38 fail on the units, and a row 55 fails by itself.
                    for (int kuti = 1; kuti <= (kutisu - 1); kuti++)
                    {
                        //1桁のチェック
                        if (ketasu[kuti] == 1)
                        {
                            if (sakusei_suuzi[kuti, 1] != sakusei_suuzi[kuti + 1, 1])
                            {
                                continue;
                            }
                            mondai_ok = false;
                            // This break leaves the row loop, while the breaks below end only the
                            // place loop. In both cases the attempt is already rejected.
                            break;
                        }
                        //複数桁のチェック
                        for (int gyo = ketasu[kuti]; gyo >= 1; gyo--)
                        {
                            if (sakusei_suuzi[kuti, gyo] == sakusei_suuzi[kuti + 1, gyo])
                            {
                                mondai_ok = false;
                                break;
                            }
                            if (gyo != 1)
                            {
                                //横列重複チェック
                                if (sakusei_suuzi[kuti, gyo] == sakusei_suuzi[kuti, gyo - 1])
                                {
                                    mondai_ok = false;
                                    break;
                                }
                            }
                        }
                    }
                }



            } while (!mondai_ok);//終了
        } 

        //履歴ファイル保存
        public Boolean WriteHistory()
        {
            // Appends the current question to ksswrite.txt in Documents/FLASH_Competition and
            // returns true, or false on any exception. With no current question it appends no
            // lines but still returns true.
            try
            {
                string dirName = "FLASH_Competition";
                string fileName = "ksswrite.txt";

                string fullDirPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "/" + dirName;
                string fullPath = fullDirPath + "/" + fileName;

                System.IO.Directory.CreateDirectory(fullDirPath);

                List<string> lines = new List<string>();

                QuestionSetting s = QuestionManager.instance.Settings;
                // Reads the shared instance, so the question written is the one
                // MakeCurrentQuestion made last.
                Question thisque = QuestionManager.Instance.CurrentQuestion;
                string saveDateTime = DateTime.Now.ToString();

                //次に表示する問題の数にする
                int saveCount = QuestionManager.Instance.Display_Count;

                if (thisque != null)
                {
                    // In the Collect answer format (問題終了後に纏めて入力) every entry gets a date
                    // line; otherwise only the entry written when Count is 1 does.
                    if (s.AnswerFormat == QuestionSetting.AnswerFormats.Collect || QuestionManager.Instance.Count == 1)
                    {
                        lines.Add("出題日時：" + saveDateTime);
                    }
                    //現在出題中の問題を記録する
                    lines.Add((saveCount + 1).ToString() + "問目");
                    lines.Add(string.Format("{0}", thisque.Answer));
                    // The addends go in as one entry joined with "\n", so each lands on its own
                    // line after the answer, and subtracted rows keep their minus sign.
                    lines.Add(string.Format("{0}", string.Join("\n", thisque.Numbers)));

                    lines.Add("");
                }

                System.IO.File.AppendAllLines(fullPath, lines);

                return true;
            }
            catch (Exception)
            {
                return false;
            }

           
        }

        /// <summary>
        /// ログをRecInfo.txtに追記する
        /// </summary>
        /// <param name="logs">RecInfo.txtから呼んだやつ</param>
        public void WriteLog(List<string> logs)
        {
            // Called from PreJIT's thread too, so a failed write is dropped, as in WriteHistory.
            try
            {
                // Creates the folder first, then appends each log entry as one line of RecInfo.txt
                // in the same folder that WriteHistory uses.
                string fullDirPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "/" + "FLASH_Competition";
                System.IO.Directory.CreateDirectory(fullDirPath);
                System.IO.File.AppendAllLines(fullDirPath + "/" + "RecInfo.txt", logs);
            }
            catch (Exception)
            {
            }
        }
        //繰り上げ有無とか数の重複関係なしにして制限なしに問題作成
        void free_Limit()
        {
            // Level 0 uses the same digit pool and neighbour rules as Not_Limit, without
            // categories, carries, subtraction or a running total.
            bool suuzi_update_check = true;

            // Unlike Not_Limit, a row whose digit runs out of draws is tried again with no limit
            // on the number of tries.
            do
            {
                Settei_Reset();

                mondai_ok = true;

                int kouho_suuzi = 0;
                System.Random rd3 = new System.Random();  //乱数用

                for (int kuti = 1; kuti <= kutisu; kuti++)
                {
                    // Rows are never subtracted here, so the question is a plain sum of its rows.
                    genzan[kuti] = false;  //-のマイナスフラグ
                    bool saisetei = true;

                    do
                    {
                        saisetei = true;


                        for (int i = 1; i <= 20; i++)
                        {
                            sakusei_suuzi[kuti, i] = 0;//初期化
                        }

                        for (int keta = ketasu[kuti]; keta >= 1; keta--)//上の桁から
                        {
                            // As in Not_Limit, a digit gets 50 draws, since the digits left in the
                            // pool may all clash with a neighbour. After that the row is retried.
                            int draw_count = 0;//無限ループを防止の為のやつ
                            bool suuauto = true;
                            do
                            {
                                suuauto = true;
                                draw_count++;
                                if (draw_count > 50)
                                {
                                    suuauto = false; saisetei = false;
                                    break;
                                }
                                do
                                {
                                    suuzi_update_check = true;
                                    for (int i = 1; i < 10; i++) { if (suuzi[i]) { suuzi_update_check = false; break; } }//使える数が残っているか
                                    if (suuzi_update_check) { for (int i = 0; i < 10; i++) { suuzi[i] = true; } }//使える数がなければ全て戻す
                                    //　最上位は０を出さない
                                    if (keta == ketasu[kuti] || Level == 7 || Level == 6 || Level == 5)
                                    {
                                        kouho_suuzi = rd3.Next(1, 10);
                                    }
                                    else { kouho_suuzi = rd3.Next(0, 10); }
                                } while (!suuzi[kouho_suuzi]);

                                //横列の数が重複しないように調整
                                if (kuti > 1)
                                {
                                    if (sakusei_suuzi[kuti - 1, keta] == kouho_suuzi) { suuauto = false; }
                                }
                                if (keta != ketasu[kuti])
                                {
                                    if (sakusei_suuzi[kuti, keta + 1] == kouho_suuzi) { suuauto = false; }
                                }
                                if (keta == 1)
                                {
                                    if (sakusei_suuzi[kuti, ketasu[kuti]] == kouho_suuzi) { suuauto = false; }
                                }
                                if (suuauto)
                                {
                                    suuzi[kouho_suuzi] = false;  //ここまで条件を満たしたら点灯
                                }
                            } while (!suuauto);

                            sakusei_suuzi[kuti, keta] = kouho_suuzi;  //生成した数に保存
                            suuzi[kouho_suuzi] = false;  //これでその数を消す　グレー
                        }
                    } while (!saisetei);

                    if (!mondai_ok) { break; }
                }

                //各列の数を数える　重複チェック
                if (mondai_ok)
                {
                    for (int i = 0; i <= 9; i++)
                    {
                        count_suuzi[i] = 0;
                    }
                    for (int kuti = 1; kuti <= 15; kuti++)
                    {
                        for (int gyo = 1; gyo <= 20; gyo++)
                        {
                            count_suuzi[sakusei_suuzi[kuti, gyo]] = 0;
                        }
                    }
                    for (int i = 0; i <= 9; i++) { change_suuzi_check[i] = true; }
                    for (int kuti = 1; kuti <= kutisu; kuti++)
                    {
                        for (int gyo = 1; gyo <= ketasu[kuti]; gyo++)
                        {
                            count_suuzi[sakusei_suuzi[kuti, gyo]] = count_suuzi[sakusei_suuzi[kuti, gyo]] + 1;
                        }
                    }

                    if (mondai_ok)
                    {
                        // A zero digit is required only when row 1 has more than 2 places and
                        // there are more than 5 rows.
                        if (ketasu[1] > 2 && kutisu > 5)
                        {
                            if (count_suuzi[0] == 0) { mondai_ok = false; }
                        }
                    }
                }

                //数からランダムで変更する
                if (mondai_ok)
                {
                    // With 2 places in row 1 and more than 9 rows, one or two units digits of rows
                    // 2 to kutisu - 1 are replaced, under the same rules as the Level 1 branch of
                    // Not_Limit.
                    if (ketasu[1] == 2 && kutisu > 9)
                    {
                        int tansaku = rd3.Next(1, 3);
                        for (int i = 1; i <= tansaku; i++)
                        {
                            kouho_suuzi = 0;
                            int kuti = 0;
                            int gyo = 1;

                            do
                            {
                                kouho_suuzi = rd3.Next(0, 10);
                                kuti = rd3.Next(2, kutisu);
                            } while (
                                (sakusei_suuzi[kuti, gyo] == kouho_suuzi)
                                ||
                                (change_suuzi_check[kouho_suuzi] == false)
                                ||
                                (sakusei_suuzi[kuti + 1, gyo] == kouho_suuzi)
                                ||
                                (sakusei_suuzi[kuti - 1, gyo] == kouho_suuzi)
                                ||
                                (sakusei_suuzi[kuti, gyo + 1] == kouho_suuzi)
                                ||
                                (sakusei_suuzi[kuti, gyo] == 0)
                               );
                            change_suuzi_check[kouho_suuzi] = false;
                            sakusei_suuzi[kuti, gyo] = kouho_suuzi;
                        }
                    }
                    // With more than 2 places in row 1 and more than 2 rows, one or two units or
                    // tens digits are replaced, since Next(1, 3) gives 1 or 2. The new digit must
                    // also differ from the row's hundreds digit. A replacement may leave both 0, and
                    // if every middle row has them so, the question is made again.
                    if (ketasu[1] > 2 && kutisu > 2)
                    {
                        int tansaku = rd3.Next(1, 3);
                        for (int i = 1; i <= tansaku; i++)
                        {
                            kouho_suuzi = 0;
                            int kuti = 0;
                            int gyo = 0;
                            if (Middle_Places_All_Zero(2)) { mondai_ok = false; break; }

                            do
                            {
                                kouho_suuzi = rd3.Next(0, 10);
                                kuti = rd3.Next(2, kutisu);
                                gyo = rd3.Next(1, 3);
                            } while (
                                (sakusei_suuzi[kuti, gyo] == kouho_suuzi)
                                ||
                                (change_suuzi_check[kouho_suuzi] == false)
                                ||
                                (sakusei_suuzi[kuti + 1, gyo] == kouho_suuzi)
                                ||
                                (sakusei_suuzi[kuti - 1, gyo] == kouho_suuzi)
                                ||
                                (sakusei_suuzi[kuti, gyo + 1] == kouho_suuzi)
                                ||
                                (sakusei_suuzi[kuti, gyo] == 0 || sakusei_suuzi[kuti, gyo + 1] == kouho_suuzi)
                                ||
                                (sakusei_suuzi[kuti, 3] == kouho_suuzi)
                               );
                            change_suuzi_check[kouho_suuzi] = false;
                            sakusei_suuzi[kuti, gyo] = kouho_suuzi;
                        }
                    }
                }
                //横列がかぶらないようにしている
                for (int kuti = 1; kuti <= kutisu - 1; kuti++)
                {
                    // The same neighbour test as in Not_Limit, here applied to every Level 0
                    // question after the replacements.
                    if (ketasu[kuti] == 1)
                    {
                        if (sakusei_suuzi[kuti, 1] != sakusei_suuzi[kuti + 1, 1])
                        {
                            continue;
                        }
                        mondai_ok = false;
                        break;
                    }
                    for (int gyo = ketasu[kuti]; gyo >= 1; gyo--)
                    {
                        if (sakusei_suuzi[kuti, gyo] == sakusei_suuzi[kuti + 1, gyo])
                        {
                            mondai_ok = false;
                            break;
                        }
                        if (gyo != 1)
                        {
                            if (sakusei_suuzi[kuti, gyo] == sakusei_suuzi[kuti, gyo - 1])
                            {
                                mondai_ok = false;
                                break;
                            }
                        }
                    }
                }

            } while (!mondai_ok);
        }
    }

}
