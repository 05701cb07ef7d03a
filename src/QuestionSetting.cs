/*
 * Holds one set of question options as public fields with defaults, read and written directly by
 * callers; TimeString gives Time as display text.
 */
using System;

namespace FlashAnzanKyogi
{
    public class QuestionSetting
    {
        public enum AnswerFormats
        {
            /// <summary>
            /// 入力しない
            /// </summary>
            None = 0,
            /// <summary>
            /// 1問ずつ入力
            /// </summary>
            OneAtATime = 1,
            /// <summary>
            /// 問題終了後に纏めて入力
            /// </summary>
            Collect = 2,
        }

        public enum DigitTypes
        {
            /// <summary>
            /// Implicit numbering gives _1 through _10 the values 1 to 10 in order.
            /// </summary>
            _1 = 1, _2, _3, _4, _5, _6, _7, _8, _9, _10,
        }

        public enum Fonts
        {
            Soroban = 1,
            Mincho,
        }

        public string level = "20級";

        public AnswerFormats AnswerFormat = AnswerFormats.None;

        public DigitTypes DigitType = DigitTypes._1;

        public string DigitLabel = System.String.Empty;

        public int Number = 10;

        public decimal Time = 2M;

        public int NumberOfQuestions = 1;

        public string TimeString
        {
            get
            {
                // The 0.## pattern drops trailing zeros and rounds to two decimals: 2 gives "2",
                // 1.50 gives "1.5", 0.333 gives "0.33".
                return String.Format( "{0:0.##}", Time );
            }
        }

        public enum TextAlgments
        {
            Center = 1,
            Left,
        }

        public TextAlgments TextAlgnment = TextAlgments.Center;

        public Fonts Font = Fonts.Soroban;
    }
}
