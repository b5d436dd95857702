/*
 * Plain holder of a dialog's title, content control and icon; it raises no change notifications.
 */
using ZENRITIX.Core.Services;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace ZENRITIX.Core.ViewModels
{
    public class DialogHostViewModel
    {
        public String Title { get; set; }
        public Control DialogView { get; set; }
        public BitmapImage DialogIcon { get; set; }
    }
}
