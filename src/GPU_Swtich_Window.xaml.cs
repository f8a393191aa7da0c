/*
 * Confirmation dialog for switching graphics mode; it shows localized text chosen from the
 * properties the caller sets and reports the choice through returnValue. VGAType and
 * CurrentGPU_Switch_Status both rewrite the same label, so whichever is set last decides the text.
 * New_GPU_Switch must be set first for the status text to appear. GetPNPDeviceName separately
 * queries WMI for plug-and-play devices whose name contains a given text, and the window can be
 * dragged by its grid.
 */
using System.Management;
using System.Windows;
using System.Windows.Input;
using UC_Dynamic;
using System;

namespace Feature_Manager
{
    /// <summary>
    /// Interaction logic for GPU_Swtich_Window.xaml
    /// </summary>
    public partial class GPU_Swtich_Window : Window
    {
        #region selected GPU type
        /// <summary>
        /// True only when the dialog was closed with the button named btn_OK. Any other button, or
        /// closing the window, leaves it false.
        /// </summary>
        public bool returnValue = false;
        bool vgaType = true;
        public bool VGAType
        {
            get
            {
                return vgaType;
            }
            set
            {
                vgaType = value;
                // Setting this property immediately replaces the label text: true shows the
                // MSHybridItem resource, false the DiscreteItem resource.
                loadCurrentXMLFile();
            }
        }

        bool new_GPU_Switch = false;
        public bool New_GPU_Switch
        {
            get
            {
                return new_GPU_Switch;
            }
            set
            {
                new_GPU_Switch = value;
            }
        }


        public int currentGPU_Switch_Status = 0;
        public int CurrentGPU_Switch_Status
        {
            get
            {
                return currentGPU_Switch_Status;
            }
            set
            {
                currentGPU_Switch_Status = value;

                // Status text is applied only when New_GPU_Switch is already true. A value
                // matching none of the three cases leaves the label unchanged. A missing resource
                // comes back null from TryFindResource and adds nothing to the joined text.
                if (New_GPU_Switch)
                {
                    string value_Integrated2, value_Integrated1, value_MSHybrid;
                    switch (currentGPU_Switch_Status)
                    {
                        case (int)GPU_Swithc_Status.Integrated_Both:
                            value_Integrated2 = (string)TryFindResource("stingIntegrated2");
                            value_Integrated1 = (string)TryFindResource("stingIntegrated1");
                            // Shows both integrated-mode strings on separate lines.
                            lbl_gw_content.Text = value_Integrated1 + "\n" + value_Integrated2;
                            break;

                        case (int)GPU_Swithc_Status.Integrated_MSHybrid:
                            value_MSHybrid = (string)TryFindResource("MSHybridItem");
                            lbl_gw_content.Text = value_MSHybrid;
                            break;

                        case (int)GPU_Swithc_Status.Discrete_Off:
                            string value_GPU_Switch1 = (string)TryFindResource("String_GPU_Switch1");
                            string value_DiscreteItem = (string)TryFindResource("DiscreteItem");
                            lbl_gw_content.Text = value_DiscreteItem + " " + value_GPU_Switch1;
                            break;
                    }
                }
            }
        }

        #endregion

        public bool bool_SetShutdown = true;
        public bool bool_TwiceRestart = false;
        public GPU_Swtich_Window()
        {
            InitializeComponent();
            // Applies the current UI language to this window. It must follow InitializeComponent,
            // which creates the label the setters write to.
            C_Localization.ChangeToSelectedLanguage(C_Localization.GetCurrentUILanguageResourceName(), this);
        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
            returnValue = ((System.Windows.Controls.Button)sender).Name == "btn_OK";
            Close();
        }
        private void loadCurrentXMLFile()
        {
            if (VGAType)
            {
                string value = (string)TryFindResource("MSHybridItem");
                lbl_gw_content.Text = value;
            }
            else
            {
                string value = (string)TryFindResource("DiscreteItem");
                lbl_gw_content.Text = value;
            }
        }

        public bool GetPNPDeviceName(string strSQL_where)
        {
            if (string.IsNullOrEmpty(strSQL_where))
                strSQL_where = "SELECT Name FROM Win32_PnPEntity";
            else
                strSQL_where = "SELECT Name FROM Win32_PnPEntity where Name like '%" + strSQL_where.Replace("\\", "\\\\").Replace("'", "\\'") + "%'";

            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(@"root\CIMV2", strSQL_where))
                using (ManagementObjectCollection results = searcher.Get())
                {
                    // Returns true at the first result, after disposing it. No result, or any
                    // exception during the query, gives false.
                    foreach (ManagementObject service in results)
                    {
                        service.Dispose();
                        return true;
                    }
                }
            }
            catch
            {

            }
            return false;
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            try
            {
                // DragMove throws when the left button is no longer pressed; that exception is
                // ignored, so a click released too early simply does nothing.
                this.DragMove();
            }
            catch
            { }
        }
    }
}
