using System.Windows;
namespace PCSoftware_demo
{
    /// <summary>
    /// The mode dialog of a channel. MainWindow reads mUpdata, mode and FlusTime after ShowDialog().
    /// mode: 0 电平触发, 1 常亮, 2 MS闪光灯, 3 US闪光灯.
    /// </summary>
    public partial class ModWindow : Window
    {
        public bool mUpdata;//只有确定才为true
        public int mode;
        public int FlusTime;

        public ModWindow()
        {
            InitializeComponent();
        }

        private void Btn_OK_Click(object sender, RoutedEventArgs e)
        {
            int nTime = 0;
            // The flash modes need a whole number; a bad one keeps the dialog open.
            if (CB_MODE.SelectedIndex >= 2 && !int.TryParse(TX_FlusTime.Text, out nTime))
            {
                MessageBox.Show("闪光时间必须是整数");
                return;
            }
            mode = CB_MODE.SelectedIndex;
            FlusTime = nTime;
            mUpdata = true;
            Close();
        }

        private void Btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
