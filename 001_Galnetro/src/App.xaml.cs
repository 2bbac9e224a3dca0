using System;
using GalaSoft.MvvmLight.Ioc;
using Galnetro.Api;
using Galnetro.Services.GuestRegistrationService;
using Galnetro.Storage;
using Galnetro.Views.Login;
using Galnetro.Views.Onboarding;
using Bradelin.Common.Enums;
using Bradelin.Mobile.Core.Api;
using Bradelin.Mobile.Core.Helpers;
using Bradelin.Mobile.Core.Services.Common;
using Bradelin.Mobile.Modules.Login.Api;
using Bradelin.Mobile.Modules.Login.Message;
using Bradelin.Mobile.Modules.Login.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Environment = Bradelin.Mobile.Core.Helpers.Environment;

namespace Galnetro
{
    public partial class App : Application
    {
        /// <summary>
        /// API addresses; the settings GALNETRO_API_URL and GALNETRO_API_STAGING_URL point them elsewhere.
        /// </summary>
        public static readonly string APIPROD = System.Environment.GetEnvironmentVariable("GALNETRO_API_URL") ?? "https://api.galnetro.example/";
        public static readonly string APISTAGING = System.Environment.GetEnvironmentVariable("GALNETRO_API_STAGING_URL") ?? "https://staging.galnetro.example/";

        public static readonly Guid VendorApiKey = new Guid("5d0f3c8e-2b47-4a1e-9c61-7f2a8e4b9d13");

        public static Thickness SafeAreaPadding { get; set; }

        /// <summary>
        /// The id of the push message the app was opened by, empty on a normal start.
        /// </summary>
        public string PushMessageId { get; }

        public App(string pushMessageId)
        {
            PushMessageId = pushMessageId;
            InitializeComponent();

            Guest1Database.Instance.Init();
            var isProduction = Guest1Database.Instance.Environment == EnEnvironment.Production;
            var apiUrl = new Uri(isProduction ? APIPROD : APISTAGING);

            var appHelper = new AppHelper("Galnetro", VendorApiKey, new Uri(APIPROD), new Uri(APISTAGING));
            appHelper.SetEnvironment(isProduction ? Environment.Production : Environment.Development);
            SimpleIoc.Default.Register<IAppHelper>(() => appHelper);
            SimpleIoc.Default.Register<ISofa1DialogService>(() => new Sofa1DialogService());
            SimpleIoc.Default.Register<IUserInfoService>(() => new UserInfoService(VendorApiKey));
            SimpleIoc.Default.Register<ILoginModuleApiClient>(() => new LoginModuleApiClient(VendorApiKey, null, apiUrl));
            SimpleIoc.Default.Register<ISofa1ApiClient>(() => new ApiClient(VendorApiKey, null, apiUrl));
            SimpleIoc.Default.Register<IGuestModuleApiClient>(() => new GuestModuleApiClient(VendorApiKey, null, apiUrl));
            SimpleIoc.Default.Register<IGuestRegistrationService>(() => new GuestRegistrationService());
            // The api clients listen for new tokens and addresses from the start.
            SimpleIoc.Default.GetInstance<ILoginModuleApiClient>();
            SimpleIoc.Default.GetInstance<ISofa1ApiClient>();
            SimpleIoc.Default.GetInstance<IGuestModuleApiClient>();

            MessagingCenter.Subscribe<LogoutMessage>(this, nameof(LogoutMessage), message => MainPage = new NavigationPage(
                new LoginPage { BindingContext = SimpleIoc.Default.GetInstance<IUserInfoService>().GetLoginViewModel() }));

            // Init makes the login view models, which the login page reads as it appears, and signs in
            // with a remembered login; the login page then opens the station list.
            var loginViewModel = SimpleIoc.Default.GetInstance<IUserInfoService>().GetLoginViewModel();
            loginViewModel.Init();

            MainPage = new NavigationPage(VersionTracking.IsFirstLaunchEver
                ? new OnboardingPage1()
                : new LoginPage { BindingContext = loginViewModel });
        }
    }
}
