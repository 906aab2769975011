namespace Loyality
{
    public partial class Loyality
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.Button btnloyalitypoints;

        protected global::System.Web.UI.WebControls.TextBox Tempcode;

        protected global::System.Web.UI.WebControls.TextBox Tempname;

        protected global::System.Web.UI.WebControls.TextBox txtEditTempname;

        protected global::System.Web.UI.WebControls.TextBox txtFromDate;

        protected global::System.Web.UI.WebControls.TextBox txtToDate;

        protected global::System.Web.UI.WebControls.Label lblservicegrp;

        protected global::System.Web.UI.WebControls.Button btnLoyalityconversion;

        protected global::System.Web.UI.WebControls.TextBox TextBox1;

        protected global::System.Web.UI.WebControls.TextBox txtloyalfromdt;

        protected global::System.Web.UI.WebControls.TextBox txtloyaltodt;

        protected global::System.Web.UI.WebControls.Button BtnLoyalityutilization;

        protected global::System.Web.UI.WebControls.TextBox TextBox2;

        protected global::System.Web.UI.WebControls.TextBox txtutilisedfrmdt;

        protected global::System.Web.UI.WebControls.TextBox txtutilisedtodt;

        protected global::System.Web.UI.WebControls.RadioButtonList RadioFlatPercentage;

        protected global::System.Web.UI.WebControls.ListItem radflat;

        protected global::System.Web.UI.WebControls.ListItem radpercentage;

        protected global::System.Web.UI.WebControls.Label lblflat;

        protected global::System.Web.UI.WebControls.TextBox txtflat;

        protected global::System.Web.UI.WebControls.Label lblpercentage;

        protected global::System.Web.UI.WebControls.TextBox Txtpercentage;

        protected global::System.Web.UI.WebControls.Button BtnExclusion;

        protected global::System.Web.UI.WebControls.Button Btnview1;

        protected global::System.Web.UI.WebControls.Button Button2;

        protected global::System.Web.UI.WebControls.Button Button3;
    }
}
