using System.Windows;
using System.Windows.Controls;
using UC_Dynamic;

namespace Feature_Manager
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        int chosenIndex = 0;

        public MainWindow()
        {
            InitializeComponent();
            C_Localization.ChangeToSelectedLanguage(C_Localization.GetCurrentUILanguageResourceName(), this);
            // The older controller switches between MSHybrid and Discrete only.
            if (!App.isNewEC)
                cmb_GPU_Mode.Items.Remove(cmb_Integrated_Both);
            cmb_GPU_Mode.SelectedIndex = chosenIndex;
        }

        private void btn_Switch_Click(object sender, RoutedEventArgs e)
        {
            GPU_Swithc_Status status = (GPU_Swithc_Status)((ComboBoxItem)cmb_GPU_Mode.SelectedItem).Tag;
            GPU_Swtich_Window window = new GPU_Swtich_Window();
            window.Owner = this;
            window.New_GPU_Switch = App.isNewEC;
            if (App.isNewEC)
                window.CurrentGPU_Switch_Status = (int)status;
            else
                window.VGAType = status == GPU_Swithc_Status.Integrated_MSHybrid;
            window.ShowDialog();

            // OK keeps the pick as the chosen mode; otherwise the mode chosen before comes back.
            if (window.returnValue)
                chosenIndex = cmb_GPU_Mode.SelectedIndex;
            else
                cmb_GPU_Mode.SelectedIndex = chosenIndex;
        }
    }
}
