/*
 * Signs a newly registered user in and redirects them to the requested local page, or to the site
 * root when none was kept.
 */
using System;
using System.Web.UI;

namespace Loyality.Account
{
    public partial class Register : Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            string returnUrl = Request.QueryString["ReturnUrl"];
            // Only a path with one leading slash is kept, since // and /\ prefixes can send
            // browsers to another host.
            if (returnUrl != null && returnUrl.StartsWith("/") && !returnUrl.StartsWith("//") && !returnUrl.StartsWith("/\\"))
                RegisterUser.ContinueDestinationPageUrl = returnUrl;
        }

        protected void RegisterUser_CreatedUser(object sender, EventArgs e)
        {
            // The cookie lasts only for the browser session.
            System.Web.Security.FormsAuthentication.SetAuthCookie(RegisterUser.UserName, createPersistentCookie: false);

            string continueUrl = RegisterUser.ContinueDestinationPageUrl;
            if (String.IsNullOrEmpty(continueUrl))
            {
                // "~/" resolves to the application root.
                continueUrl = "~/";
            }
            Response.Redirect(continueUrl);
        }
    }
}
