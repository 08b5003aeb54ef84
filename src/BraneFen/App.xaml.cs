using System.Windows;

namespace BraneFen
{
    /// <summary>
    /// App.xaml の相互動作ロジック
    /// </summary>
    public partial class App : Application
    {
    }
}
