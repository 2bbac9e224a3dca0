/*
 * Reacts to a tap on a business-hour row by making the tapped BusinessHour the only one in
 * ViewModel.BusinessHours with IsToday set, then restyling the period buttons. Every button in the
 * todayButtons and notTodayButtons stacks is first reset to the blue-on-white look, and then only
 * the first button of one stack is highlighted. Both stacks must hold only Buttons, with at least
 * one in each, before a tap arrives.
 */
using System;
using Galnetro.Model;
using Galnetro.ViewModels;
using Bradelin.Mobile.Core;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Galnetro.Views {

    public partial class GuestStationPage : ContentPageBase<GuestStationViewModel> {
        private StackLayout todayButtons, notTodayButtons;

        void HandlePeriodTapped(object sender, System.EventArgs e)
        {
            // Only a Grid sender carries the BusinessHour to select; all flags are cleared first
            // so that at most one hour stays marked.
            if (sender as Grid != null)
            {
                foreach (BusinessHour businessHour in ViewModel.BusinessHours)
                {
                    businessHour.IsToday = false;
                }
                BusinessHour tappedHour = (sender as Grid).BindingContext as BusinessHour;
                if (tappedHour != null)
                {
                    tappedHour.IsToday = true;
                }
            }
            // Reset pass: each button goes back to the unselected colours so that an earlier
            // highlight does not linger.
            foreach (var child in notTodayButtons.Children)
            {
                (child as Button).BackgroundColor = Color.White;
                (child as Button).TextColor = Color.FromHex("#2196F3");
                (child as Button).BorderColor = Color.FromHex("#2196F3");
            }
            foreach (var child in todayButtons.Children)
            {
                (child as Button).BackgroundColor = Color.White;
                (child as Button).TextColor = Color.FromHex("#2196F3");
                (child as Button).BorderColor = Color.FromHex("#2196F3");
            }
            // The loop above has just set IsToday on the tapped hour, so a tap on a BusinessHour
            // row reaches this branch and paints the first today button green.
            if ((sender as Grid).BindingContext as BusinessHour != null && ((sender as Grid).BindingContext as BusinessHour).IsToday == true)
            {
                (todayButtons.Children[0] as Button).BackgroundColor = Color.FromHex("#BCE5DD");
                (todayButtons.Children[0] as Button).TextColor = Color.FromHex("#3C9B96");
                (todayButtons.Children[0] as Button).BorderColor = Color.FromHex("#000000");
            }
            else if ((sender as Grid).BindingContext as BusinessHour != null && ((sender as Grid).BindingContext as BusinessHour).IsToday == false)
            {
                (notTodayButtons.Children[0] as Button).BackgroundColor = Color.FromHex("#C9CCDE");
                (notTodayButtons.Children[0] as Button).TextColor = Color.FromHex("#4F5165");
                (notTodayButtons.Children[0] as Button).BorderColor = Color.FromHex("#000000");
            }
        }

        void HandleFacilityPeriodTapped(object sender, System.EventArgs e)
        {
        }
    }
}
