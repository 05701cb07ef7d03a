/*
 * Tests drive the QuestionManager singleton through the same steps the windows take. Set fills its
 * fields as the setup windows do, and Make builds a question and checks its terms, digits and sum.
 * Record then counts, stores and writes that question as FlashWindow does. The static constructor
 * points HOME at a fresh temporary folder, and each test's constructor resets the shared counters
 * and deletes the output folder, so every test starts from empty state and reads only the files it
 * wrote.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FlashAnzanKyogi;
using Xunit;

// QuestionManager is a singleton, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FlashAnzan_Competition.Tests
{
    public class QuestionManagerTests
    {
        /// <summary>
        /// The folder whose ksswrite.txt and RecInfo.txt the tests read back, under the temporary
        /// HOME.
        /// </summary>
        static readonly string Folder;

        // On Linux MyDocuments is $HOME/Documents only when that folder exists.
        static QuestionManagerTests()
        {
            // A GUID in "N" format (32 hex digits, no hyphens) gives each run its own folder, so
            // runs never share files.
            string home = Path.Combine(Path.GetTempPath(), "flashanzan-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(home, "Documents"));
            // The static constructor runs before the instance field qm is initialized, so HOME is
            // already set when a test first touches QuestionManager.
            Environment.SetEnvironmentVariable("HOME", home);
            Folder = Path.Combine(home, "Documents", "FLASH_Competition");
        }

        readonly QuestionManager qm = QuestionManager.Instance;

        /// <summary>
        /// xUnit makes a new instance for each test, so this reset runs before every test.
        /// </summary>
        public QuestionManagerTests()
        {
            qm.ResetAnswers();
            qm.ResetCount();
            // Display_Count is cleared here as well, unlike in the start window, so history
            // entries in each test are numbered from 1問目.
            qm.ResetDisplay_Count();
            qm.ResetCurrentQuestion();
            // Without this, lines from earlier tests would stay in the files that later tests
            // compare line by line.
            if (Directory.Exists(Folder)) Directory.Delete(Folder, true);
        }

        /// <summary>
        /// Sets the question up as the setup windows' DoQuestion methods do.
        /// </summary>
        void Set(int level, int digits, int terms, decimal time = 4)
        {
            qm.Level = level;
            // Levels 13 to 20 get false, and the level-13 case relies on that; every other level
            // gets true.
            qm.Calculation_Type = !(13 <= level && level <= 20);
            // Traced: level 10 falls in 7 to 20 and gives 0; level 6 falls in 5 to 6 and gives 2;
            // levels 1 and 30 give 1.
            qm.kuriagari = 7 <= level && level <= 20 ? 0 : 5 <= level && level <= 6 ? 2 : 1;
            qm.kutisu = terms;
            // Slots 1 to 30 all get the same digit count; slot 0 is left as it was.
            for (int i = 1; i <= 30; i++) qm.ketasu[i] = digits;
            qm.Settings = new QuestionSetting
            {
                DigitType = (QuestionSetting.DigitTypes)digits,
                Number = terms,
                Time = time,
            };
        }

        /// <summary>
        /// Records the current question as FlashWindow does after its last number.
        /// </summary>
        void Record()
        {
            qm.IncrementCount();
            qm.AddAnswer(qm.CurrentQuestion.Answer);
            // A false return fails the test here, so each test that calls Record also checks that
            // the write succeeded.
            Assert.True(qm.WriteHistory());
            qm.IncrementDisplay_Count();
        }

        Question Make(int level, int digits, int terms)
        {
            Set(level, digits, terms);
            qm.MakeCurrentQuestion();
            Question q = qm.CurrentQuestion;
            Assert.Equal(terms, q.Numbers.Count);
            // Math.Abs drops the minus sign of subtracted terms, so -42 still counts as 2 digits.
            Assert.All(q.Numbers, n => Assert.Equal(digits, Math.Abs(n).ToString().Length));
            // The answer must equal the signed sum, so subtraction levels are checked by the same
            // line.
            Assert.Equal(q.Numbers.Sum(), q.Answer);
            return q;
        }

        [Theory]
        [InlineData(10, 1, 4)]  // 10級: kuriagari 0, random carry slots
        [InlineData(6, 2, 3)]   // 6級: kuriagari 2, one units digit zeroed
        [InlineData(1, 2, 10)]  // 1級: one or two digits replaced
        [InlineData(30, 3, 15)] // 十段
        [InlineData(13, 2, 5)]  // subtraction levels
        public void GradeQuestion_HasItsTermsOfItsDigits_AndTheirSum(int level, int digits, int terms)
        {
            Make(level, digits, terms);
        }

        [Theory]
        [InlineData(1, 2, 3)]  // only row 2 can take the replaced digit
        [InlineData(21, 3, 3)]
        [InlineData(0, 3, 3)]  // free: the digits left to draw can all clash
        public void ThreeRowQuestion_IsMade(int level, int digits, int terms)
        {
            // Wait returns false after 30 seconds, so a build that never ends fails the test
            // instead of hanging the run.
            Assert.True(Task.Run(() => { for (int i = 0; i < 300; i++) Make(level, digits, terms); })
                .Wait(TimeSpan.FromSeconds(30)));
        }

        [Fact]
        public void FreeQuestion_HasItsTermsOfItsDigits_AndTheirSum_AllAdded()
        {
            Make(13, 4, 12);
            // The level-13 build leaves Calculation_Type false; Set for level 0 turns it back to
            // true, and every term must then be positive.
            Assert.All(Make(0, 4, 12).Numbers, n => Assert.True(n > 0));
        }

        [Fact]
        public void Answers_AreKeptInOrder_UntilTheSetupWindowClearsThem()
        {
            var answers = new List<int>();
            for (int i = 0; i < 3; i++)
            {
                Make(9, 1, 5);
                Record();
                answers.Add(qm.CurrentQuestion.Answer);
            }
            Assert.Equal(3, qm.Count);
            Assert.Equal(answers, qm.Answers);

            qm.ResetAnswers();
            qm.ResetCount();
            Assert.Equal(0, qm.Count);
            Assert.Empty(qm.Answers);
            // Clearing answers and count leaves Display_Count at 3, so numbering goes on across
            // sessions.
            Assert.Equal(3, qm.Display_Count);
        }

        [Fact]
        public void RemoveLastAnswer_RemovesOneAnswerEachTime()
        {
            qm.AddAnswer(1);
            qm.AddAnswer(2);
            qm.AddAnswer(3);
            qm.RemoveLastAnswer();
            qm.RemoveLastAnswer();
            Assert.Equal(new[] { 1 }, qm.Answers);
            // After two removals, only the first answer, 1, remains, and CurrentAnswer reads it.
            Assert.Equal(1, qm.CurrentAnswer);
            qm.RemoveLastAnswer();
            // The fourth call runs on an empty list and must not throw.
            qm.RemoveLastAnswer();
            Assert.Empty(qm.Answers);
        }

        [Fact]
        public void WriteHistory_AppendsAnEntry_WithTheDateLineOnlyForTheFirstQuestion()
        {
            Question first = Make(10, 1, 4);
            Record();
            Question second = Make(10, 1, 4);
            Record();

            string[] lines = File.ReadAllLines(Path.Combine(Folder, "ksswrite.txt"));
            Assert.StartsWith("出題日時：", lines[0]);
            // After the date line, each entry is its number line, then the answer, then each term,
            // then a blank line.
            var expected = new List<string> { "1問目", first.Answer.ToString() };
            expected.AddRange(first.Numbers.Select(n => n.ToString()));
            expected.AddRange(new[] { "", "2問目", second.Answer.ToString() });
            expected.AddRange(second.Numbers.Select(n => n.ToString()));
            expected.Add("");
            Assert.Equal(expected, lines.Skip(1));
        }

        [Fact]
        public void WriteHistory_InTheCollectFormat_DatesEveryEntry()
        {
            Make(10, 1, 4);
            qm.Settings.AnswerFormat = QuestionSetting.AnswerFormats.Collect;
            qm.IncrementCount();
            qm.IncrementCount();
            // Count is 2 in the Collect format, yet the date line still comes first and the entry
            // is numbered 1問目.
            Assert.True(qm.WriteHistory());

            string[] lines = File.ReadAllLines(Path.Combine(Folder, "ksswrite.txt"));
            Assert.StartsWith("出題日時：", lines[0]);
            Assert.Equal("1問目", lines[1]);
        }

        [Fact]
        public void WriteHistory_WithNoCurrentQuestion_OnlyCreatesTheFile()
        {
            Assert.True(qm.WriteHistory());
            // The constructor cleared the current question, so the file is made but left empty.
            Assert.Equal("", File.ReadAllText(Path.Combine(Folder, "ksswrite.txt")));
        }

        [Fact]
        public void WriteLog_AppendsItsLinesToRecInfo()
        {
            qm.WriteLog(new List<string> { "PreJIT():Begin", "" });
            qm.WriteLog(new List<string> { "PreJIT():End", "" });

            Assert.Equal(new[] { "PreJIT():Begin", "", "PreJIT():End", "" },
                File.ReadAllLines(Path.Combine(Folder, "RecInfo.txt")));
        }

        [Fact]
        public void WriteHistoryAndWriteLog_FailQuietly_WhenTheFolderCannotBeMade()
        {
            // A plain file at the folder's path stops the directory from being made. The
            // constructor's Directory.Exists is false for a file, so the finally block must delete
            // it.
            File.WriteAllText(Folder, "");
            try
            {
                Make(10, 1, 4);
                qm.IncrementCount();
                Assert.False(qm.WriteHistory());
                qm.WriteLog(new List<string> { "log" });
            }
            finally
            {
                File.Delete(Folder);
            }
        }

        [Fact]
        public void NewQuestion_KeepsThePreviousOne_AndStartsWithAnotherNumber()
        {
            Question first = Make(10, 1, 4);
            Question second = Make(10, 1, 4);
            Assert.Same(first, qm.PreviusQuestion);
            // Only the first numbers are compared.
            Assert.NotEqual(first.Numbers[0], second.Numbers[0]);
        }

        [Theory]
        [InlineData(0, 3, 8)]  // free
        [InlineData(25, 3, 8)] // 五段
        public void Neighbours_DifferAtEveryPlace_AndWithinANumber(int level, int digits, int terms)
        {
            Question q = Make(level, digits, terms);
            for (int i = 0; i < terms; i++)
            {
                string n = q.Numbers[i].ToString();
                for (int p = 0; p < digits; p++)
                {
                    // Comparing characters by position works because Make has checked that every
                    // term has the same digit count and these levels add only, so no term has a
                    // minus sign.
                    if (i + 1 < terms) Assert.NotEqual(n[p], q.Numbers[i + 1].ToString()[p]);
                    if (p + 1 < digits) Assert.NotEqual(n[p], n[p + 1]);
                }
            }
        }

        [Theory]
        [InlineData(0, 3, 6)]  // free: more than 2 digits and more than 5 terms
        [InlineData(3, 2, 6)]  // 3級: levels under 4
        [InlineData(21, 3, 4)] // 初段: levels over 20
        public void Question_HasAZeroDigit(int level, int digits, int terms)
        {
            Question q = Make(level, digits, terms);
            Assert.Contains(q.Numbers, n => n.ToString().Contains('0'));
        }

        [Theory]
        [InlineData(7, 3, 2)] // 7級: two of rows 1 to 3
        [InlineData(6, 3, 1)] // 6級: one of rows 1 to 3
        [InlineData(5, 4, 1)] // 5級: one of rows 1 to 4
        public void LowGrades_ZeroTheUnitsOfSomeRows(int level, int terms, int zeroed)
        {
            Question q = Make(level, 2, terms);
            // n % 10 == 0 counts the terms whose units digit is zero; level 7 with 3 terms must
            // have 2.
            Assert.Equal(zeroed, q.Numbers.Count(n => n % 10 == 0));
        }

        [Theory]
        [InlineData(7, 3)]
        [InlineData(5, 4)]
        public void LowGrades_WithSubtraction_NeverGoBelowZero(int level, int terms)
        {
            for (int i = 0; i < 200; i++)
            {
                Set(level, 2, terms);
                // This overrides the true that Set gives levels 7 and 5, forcing subtraction.
                qm.Calculation_Type = false;
                qm.MakeCurrentQuestion();
                int total = 0;
                // Each running total must stay at zero or above; for example, 45, -30, -12 gives
                // running totals of 45, 15 and 3.
                Assert.All(qm.CurrentQuestion.Numbers, n => Assert.True((total += n) >= 0));
            }
        }
    }
}
