/*
 * Backs the scanner popup's buttons: a back command that closes all popups, and a flash toggle
 * whose bound state starts on.
 */
using GalaSoft.MvvmLight.Command;
using Rg.Plugins.Popup.Services;
using System;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace WelroTor.ViewModel
{
    public class ScanerViewModel : BaseViewModel
    {
        bool flashOn;
        public bool FlashOn
        {
            get { return flashOn; }
            set { SetValue(ref flashOn, value); }
        }
        public ICommand FlashCommand { get { return new RelayCommand(flashCommand); } }
        public ICommand BackBtnCommand { get { return new RelayCommand(backBtnCommand); } }


       
        public ScanerViewModel()
        {
            FlashOn = true;
        }

        private async void backBtnCommand(){
            await PopupNavigation.Instance.PopAllAsync(true);
        }

        private void flashCommand()
        {
            // The property flips without reading the torch state back; both change on each press.
            FlashOn = !flashOn;
            GoogleVisionBarCodeScanner.Methods.ToggleFlashlight();
        }
    }
}
