/*
 * Lists store subscriptions, buys or restores one through Plugin.InAppBilling, and sends each
 * resulting purchase to DataService.ValidatePurchase before taking the account out of trial mode.
 * The constructor chooses back mode or logout mode and binds a SubscriptionViewModel. The first
 * OnAppearing starts GetProducts, which fills model.Products, and a tap on a product row confirms
 * and hands that product to Purchase. GetProducts, Purchase and RestoreClick each connect to the
 * store inside a try and disconnect in the finally, and GetProducts and RestoreClick share the
 * productIds field. The remaining handlers log out, go back, open the web portal or wipe local
 * data.
 */
using System;
using System.Linq;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using BelsaBex.Controls;
using Plugin.InAppBilling;
using Microsoft.Extensions.DependencyInjection;
using BelsaBex.ViewModels.Account;
using BelsaBex.Helpers;
using BelsaBex.TransferModels;
using System.IO;

using CommunityToolkit.Maui;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using System.Collections.ObjectModel;

using Microsoft.Maui.Devices;
using Microsoft.Maui.ApplicationModel;
using Image = Microsoft.Maui.Controls.Image;
using Button = Microsoft.Maui.Controls.Button;
using Border = Microsoft.Maui.Controls.Border;
using Color = Microsoft.Maui.Graphics.Color;
using Grid = Microsoft.Maui.Controls.Grid;
namespace BelsaBex.Views.Account;



[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class Subscriptions : ContentPage
{
    /// <summary>
    /// Makes the product fetch and the panel choice in OnAppearing run only on the first
    /// appearance, not each time the page comes back into view.
    /// </summary>
    bool loaded = false;
    private StoreResult SavedResult { get; set; }

    /// <summary>
    /// Ids that GetProducts requests and RestoreClick matches against. On WinUI, GetProducts swaps
    /// in a one-element array, so restore matching there uses that id only after a first fetch has
    /// got past its store connect.
    /// </summary>
    string[] productIds = new string[] { "3_month_subscription_gbp_20_with_7_day_free_trial_18.04.2018","monthly_subscription_plan"};

    readonly SubscriptionViewModel model = new SubscriptionViewModel();
    /// <summary>
    /// Pass true only when the caller presents this page modally: Back_Click and a successful
    /// purchase or restore then call PopModalAsync. With false, logout is shown instead and success
    /// replaces the app's root page with Home.
    /// </summary>
    public Subscriptions(bool ShowBack=false)
    {
        InitializeComponent();
        
            
        if(ShowBack)
        {
            model.ShowBack = true;
            model.ShowLogout = false;
        }
        else
        {
            model.ShowBack = false;
            model.ShowLogout = true;

        }

        model.Loading = false;
        // Product rows are 85 high by default and 90 on WinUI.
        model.RowHeight = 85;

        if (DeviceInfo.Platform == DevicePlatform.WinUI)
        {
            model.RowHeight = 90;
        }
        

        BindingContext = model;
        Globals.SetKeyboard(this.Content);
    }


   

    protected override void OnAppearing()
    {
        base.OnAppearing();


        

        // GetProducts is async void and not awaited, so the panel flags below are set before the
        // product list arrives.
        if (!loaded)
        {
           
            GetProducts();
            model.ShowPortal = true;
            model.ShowSubscriptions = false;

            // When the "engineer" setting equals "Super", the subscription list is shown in place
            // of the portal panel. Any other value keeps the portal.
            if (AppSettings.GetSetting("engineer") == "Super")
            {
                model.ShowSubscriptions = true;
                model.ShowPortal = false;
            }
            loaded = true;
        }
    }


    /// <summary>
    /// Each successful run builds a new ObservableCollection instead of appending, so the bound
    /// list shows only what the store returned for productIds. Errors are shown as alerts, and a
    /// run that fails before the assignment keeps the previous collection.
    /// </summary>
    public async void GetProducts()
    {

        var billing = CrossInAppBilling.Current;

       

        try
        {
            // This connect is inside the try, so a connect that throws is shown like any other
            // store error, and the finally still disconnects when it fails and the method returns early.
            if (!await billing.ConnectAsync(true) )
            {
                await App.Instance.DisplayAlert("", "There has been a problem connecting to the app store. Please try again later", "OK");
                return;
            }

            Console.WriteLine("Get products connected");
            //try to find some products!
            if (DeviceInfo.Platform == DevicePlatform.WinUI)
            {
                // The field itself is overwritten here, not a local copy, which also changes what
                // RestoreClick matches later on this platform.
                productIds = new string[1] { "9N59M8H5X37T" };
            }
            var items = await billing.GetProductInfoAsync(ItemType.Subscription, productIds);

            model.Products = new ObservableCollection<InAppBillingProduct>();
            Console.WriteLine(model.Products.Count.ToString() + " Products found");

            foreach (var item in items)
            {
                Console.WriteLine("Product: "+item.ProductId);
                model.Products.Add(item);
            }

        }
        catch (InAppBillingPurchaseException purchaseEx)
        {
           
            await App.Instance.DisplayAlert("", "Error: " + purchaseEx.Message, "OK");
        }
        catch (Exception ex)
        {
            await App.Instance.DisplayAlert("", "Error: " + ex.Message, "OK");
            //Something has gone wrong
        }
        finally
        {
            await billing.DisconnectAsync();
        }


    }
    


    /// <summary>
    /// sender must be the Grid from the product row template, and its BindingContext must be an
    /// InAppBillingProduct. Anything else throws an InvalidCastException at the casts below, after
    /// the user has already confirmed both dialogs.
    /// </summary>
    async void Subscription_Tapped(System.Object sender, Microsoft.Maui.Controls.TappedEventArgs e)
    {
        // buy the selected level
        var res = await App.Instance.DisplayAlert("", "Are you sure you want to purchase this subscription?", "Yes", "No");

        if (res)
        {


            if (DeviceInfo.Platform == DevicePlatform.WinUI)
            {
                await App.Instance.DisplayAlert("", "You will now enter the Microsoft Store payment process. Please use your Microsoft store credentials when prompted for username & password", "OK");
            }
            else if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                await App.Instance.DisplayAlert("", "You will now enter the Play Store payment process. Please use your Play store credentials when prompted for username & password", "OK");
            }
            else
            {
                await App.Instance.DisplayAlert("", "You will now enter the App Store payment process. Please use your App store credentials when prompted for username & password", "OK");
            }


            var grid = (Grid)sender;

            var product = (InAppBillingProduct)grid.BindingContext;

            // Purchase is async void and not awaited, so its alerts and navigation happen after
            // this handler has returned.
            Purchase(product);
        }
    }


    /// <summary>
    /// Connects, buys, finalizes on Android, then has the server validate the receipt. Only a
    /// server success counts as a completed subscription and leads to navigation.
    /// </summary>
    async void Purchase(InAppBillingProduct product)
    {
        var billing = CrossInAppBilling.Current;
        try
        {
            if (!await billing.ConnectAsync(true))
            {
                await App.Instance.DisplayAlert("", "There has been a problem connecting to the app store. Please try again later", "OK");
                return;
            }



            var purchase = await billing.PurchaseAsync(product.ProductId, ItemType.Subscription, null, null, null);


            // A null result, or any state other than Purchased, stops here before finalizing and
            // validation, and the user gets a retry message.
            if (purchase == null || purchase.State != PurchaseState.Purchased)
            {
                await App.Instance.DisplayAlert("", "There has been a problem communicating with the app store. Your purchase was not complete. Please try again soon.", "OK");
            }
            else
            {
                // Only on Android is the purchase finalized through FinalizePurchaseAsync, and
                // this happens before server validation. Other platforms skip the call.
                if (DeviceInfo.Platform == DevicePlatform.Android)
                {
                    await CrossInAppBilling.Current.FinalizePurchaseAsync(purchase.PurchaseToken);
                }


                // The request carries the stored access key, the store's product id and token, the
                // PurchaseState as an int, and receipt data from whatever IPurchaseData
                // implementation DependencyService supplies.
                var req = new PurchaseModel();
                req.access_key = AppSettings.GetSetting("access_key");
                req.purchase_id = purchase.ProductId;
                req.purchase_token = purchase.PurchaseToken;
                req.purchase_state = (int)purchase.State;


                var service = DependencyService.Get<IPurchaseData>();


                req.purchase_data = service.PurchaseData();

                var res = await DataService.ValidatePurchase(req);
                if (res.success == true)
                {
                    await App.Instance.DisplayAlert("", "Subscription Purchase Complete!", "OK");

                    if(model.ShowBack)
                    {
                        await Navigation.PopModalAsync();
                    }
                    else
                    {
                        App.Instance.Page = new BelsaBex.Views.Generic.Home();
                    }

                    // trial_mode becomes "false" only after the server confirms the purchase. A
                    // failed validation leaves it as it was.
                    AppSettings.SetSetting("trial_mode", "false");
                }
                else
                {
                    await App.Instance.DisplayAlert("", "There has been a problem validating your purchase receipt (" + res.message + ")", "OK");
                }
            }
        }
        catch (InAppBillingPurchaseException purchaseEx)
        {
            // Both catch blocks log the message and stack trace under the stored access key before
            // showing the same interrupted-purchase alert. The trailing marker in the log text is
            // what tells the two exception kinds apart.
            var msg = purchaseEx.Message + "|" + purchaseEx.StackTrace + "|In app billing purchase exception|" + purchaseEx.PurchaseError.ToString() + "|" + purchaseEx.PurchaseError.ToString();

            await DataService.LogError(new LogErrorModel { access_key = AppSettings.GetSetting("access_key"), date_stamp = DateTime.Now, error_details = msg });

            await App.Instance.DisplayAlert("", "The purchase loop has been interrupted. This could be because you have canceled the purchase or there has been a connectivity error", "OK");

        }
        catch (Exception ex)
        {
            var msg = ex.Message + "|" + ex.StackTrace + "|regular exception";

            await DataService.LogError(new LogErrorModel { access_key = AppSettings.GetSetting("access_key"), date_stamp = DateTime.Now, error_details = msg });
            await App.Instance.DisplayAlert("", "The purchase loop has been interrupted. This could be because you have canceled the purchase or there has been a connectivity error", "OK");

        }
        finally
        {
            await billing.DisconnectAsync();
        }
    }




    /// <summary>
    /// The new root page is posted through BeginInvokeOnMainThread, so it is set on the UI thread
    /// whatever thread the awaited logout resumes on.
    /// </summary>
    protected async void Logout_Click(object sender, EventArgs e)
    {
        //click logout


        await UserManager.LogUserOut(true);




        MainThread.BeginInvokeOnMainThread(() => {

            App.Instance.Page = new LoginNew();
        });

    }



    /// <summary>
    /// Same steps as Logout_Click: logs the user out and makes LoginNew the root page.
    /// </summary>
    protected async void Login_Click(object sender, EventArgs e)
    {
        //click logout
        await UserManager.LogUserOut(true);


        MainThread.BeginInvokeOnMainThread(() => {

            App.Instance.Page = new LoginNew();
        });

        //move to the login panel

    }


    protected async void Back_Click(object sender, EventArgs e)
    {
        await Navigation.PopModalAsync();
    }



    /// <summary>
    /// Nothing is deleted unless the user confirms both dialogs. Declining either one leaves all
    /// data in place.
    /// </summary>
    public async void Clear_Click(object sender, EventArgs e)
    {

        var ask = await App.Instance.DisplayAlert("", "Are you sure you want to clear your data off this device", "Yes, delete my data", "No, I want to keep my data");

        if (ask)
        {
            var res = await App.Instance.DisplayAlert("", "You wont be able to retrieve your data. Are you sure?", "I don't need my data anymore", "I've changed my mind");
            if (res)
            {
                // clear database

                DoClearCheckIn();
                // DoClearCheckIn and DoLogout are async void and not awaited, so the CLEAR_DEVICE
                // check-in and the logout run alongside the wipe. The database is cleared, then
                // settings are reloaded from database.sql in FileManager.SQLFolder, before the
                // keys below are blanked.
                AppSettings.ClearDatabase();
                AppSettings.LoadSettings(Path.Combine(FileManager.SQLFolder, "database.sql"));

                DoLogout();




                // Account, branding and reference-number keys are written as empty strings into
                // the reloaded settings, which come from the database cleared just above.
                AppSettings.SetSetting("username", "");
                AppSettings.SetSetting("access_key", "");
                AppSettings.SetSetting("expiry", "");
                AppSettings.SetSetting("load_content", "");
                AppSettings.SetSetting("first_name", "");
                AppSettings.SetSetting("last_name", "");
                AppSettings.SetSetting("subscription", "");
                AppSettings.SetSetting("logo_path", "");
                AppSettings.SetSetting("primary_color", "");
                AppSettings.SetSetting("primary_blue", "");
                AppSettings.SetSetting("primary_green", "");
                AppSettings.SetSetting("primary_red", "");
                AppSettings.SetSetting("auto_ref", "");
                AppSettings.SetSetting("ref_next_number", "");
                AppSettings.SetSetting("ref_prefix", "");
                AppSettings.SetSetting("ref_suffix", "");
                AppSettings.SetSetting("registration_date", "");
                AppSettings.SetSetting("trial_mode", "");
                AppSettings.SetSetting("pdf_template", "");
            }
        }
    }


    /// <summary>
    /// A restore runs only when at least one returned subscription has an id in productIds. Then
    /// every returned purchase, matching or not, is sent to ValidatePurchase, and each success is
    /// counted. Example: two purchases with one validated gives RestoreSuccess 1, so the restored
    /// alert and navigation follow; none validated gives the expired message.
    /// </summary>
    public async void RestoreClick(object sender, EventArgs e)
    {
        var billing = CrossInAppBilling.Current;
        try
        {
            var connected = await billing.ConnectAsync(true);
            if (!connected)
            {
                await App.Instance.DisplayAlert("Error", "Could not contact app store servers. Please try again later", "OK");
                return;
            }
            //check purchases
            var purchases = await billing.GetPurchasesAsync(ItemType.Subscription);
            // A null list, or one with no id in productIds, skips the loop and falls through to
            // the No Purchases Found alert.
            if (purchases != null && purchases.Any(p => productIds.Contains(p.ProductId)))
            {
                var RestoreSuccess = 0;

                //check for a valid purchases
                foreach (var p in purchases)
                {


                    var req = new PurchaseModel();
                    req.access_key = AppSettings.GetSetting("access_key");
                    req.purchase_id = p.ProductId;
                    req.purchase_token = p.PurchaseToken;
                    req.purchase_state = (int)p.State;



                    var service = DependencyService.Get<IPurchaseData>();

                    req.purchase_data = service.PurchaseData();

                    var res = await DataService.ValidatePurchase(req);
                    if (res.success == true)
                    {
                        // A success also sets trial_mode to "false" right away, even if other
                        // purchases in the same loop fail.
                        AppSettings.SetSetting("trial_mode", "false");
                        RestoreSuccess++;
                    }
                }
                // One successful validation is enough to count the subscription as restored.
                if (RestoreSuccess == 0)
                {
                    await App.Instance.DisplayAlert("", "There has been a problem validating your purchase receipt. This could be because the subscription has ended/expired", "OK");
                    return;
                }
                else
                {
                    await App.Instance.DisplayAlert("Thank You!", "Your subscription has been restored", "OK");

                    if(model.ShowBack)
                    {
                        await Navigation.PopModalAsync();
                    }
                    else
                    {
                        App.Instance.Page = new BelsaBex.Views.Generic.Home();
                    }
                    return;
                }
            }

            await App.Instance.DisplayAlert("No Purchases Found", "We have been unable to find any purchases made on your account on this platform. Perhaps you purchased on another account or platform?", "OK");
        }
        catch (InAppBillingPurchaseException purchaseEx)
        {

            var msg = purchaseEx.Message + "|" + purchaseEx.StackTrace + "|In app billing purchase exception|" + purchaseEx.PurchaseError.ToString() + "|" + purchaseEx.PurchaseError.ToString();

            await DataService.LogError(new LogErrorModel { access_key = AppSettings.GetSetting("access_key"), date_stamp = DateTime.Now, error_details = msg });
            await App.Instance.DisplayAlert("", "The purchase loop has been interrupted. This could be because you have canceled the purchase or there has been a connectivity error", "OK");
        }
        catch (Exception ex)
        {
            var msg = ex.Message + "|" + ex.StackTrace + "|regular exception";

            await DataService.LogError(new LogErrorModel { access_key = AppSettings.GetSetting("access_key"), date_stamp = DateTime.Now, error_details = msg });
            await App.Instance.DisplayAlert("", "The purchase loop has been interrupted. This could be because you have canceled the purchase or there has been a connectivity error", "OK");
        }
        finally
        {
            await billing.DisconnectAsync();
        }
    }




    /// <summary>
    /// Opens the portal in the platform's preferred browser mode.
    /// </summary>
    private async void Visit_click(object sender, EventArgs e)
    {
        await Browser.OpenAsync("https://www.portal.example/", BrowserLaunchMode.SystemPreferred);
    }



    /// <summary>
    /// Static helper used by Clear_Click. It does the same logout and LoginNew swap as
    /// Logout_Click.
    /// </summary>
    static async void DoLogout()
    {
        await UserManager.LogUserOut(true);

        MainThread.BeginInvokeOnMainThread(() => {

            App.Instance.Page = new LoginNew();
        });
    }


    /// <summary>
    /// Reports this device to UserManager.CheckUserIn with CLEAR_DEVICE, using the device info read
    /// at call time.
    /// </summary>
    static async void DoClearCheckIn()
    {
        await UserManager.CheckUserIn(Utility.GetDeviceInfo(), CheckinAction.CLEAR_DEVICE);
    }

}
