using System.Windows.Controls;

namespace FlashAnzanKyogi.Views
{
    /// <summary>
    /// FlashWindow の中に表示する画面の基底クラス
    /// </summary>
    public class BaseView : UserControl
    {
    }
}
