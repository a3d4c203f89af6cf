namespace cymeDex.DynamoMelbetec
{
    /// <summary>
    /// Interaction logic for dynamojulio.xaml: asks whether wall finish and baseboards are drawn.
    /// </summary>
    public partial class dynamojulio : System.Windows.Window
    {
        public dynamojulio()
        {
            InitializeComponent();
        }

        private void Window_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                this.DragMove();
        }

        private void AcceptMg_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
