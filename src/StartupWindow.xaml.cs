using System.Windows;

namespace FlashAnzanKyogi
{
    /// <summary>
    /// トップページ
    /// StartupWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class StartupWindow : BaseWindow
    {
        public StartupWindow()
        {
            InitializeComponent();
            AdjustFullScreen(grid_wrapper);
        }

        /// <summary>
        /// The setup windows' Loaded handlers need FlashWindow.Instance. Questions whose answers
        /// were not checked are cleared; Display_Count stays, so the numbering goes on.
        /// </summary>
        private void window_Loaded(object sender, RoutedEventArgs e)
        {
            if (FlashWindow.Instance == null)
            {
                new FlashWindow();
            }
            QuestionManager.Instance.ResetAnswers();
            QuestionManager.Instance.ResetCount();
        }

        /// <summary>
        /// 級・段の問題
        /// </summary>
        private void button_setting_Click(object sender, RoutedEventArgs e)
        {
            QuestionManager.Instance.Set_all_at_once = false;
            showNext(new SettingWindow());
        }

        /// <summary>
        /// 問題一括作成
        /// </summary>
        private void button_record_Click(object sender, RoutedEventArgs e)
        {
            QuestionManager.Instance.Set_all_at_once = true;
            showNext(new QuestionInfo_record_Window());
        }

        private void button_end_Click(object sender, RoutedEventArgs e)
        {
            processExit();
        }
    }
}
