namespace fenberel.Controls {
    
    
    public partial class Map {
        
        /// <summary>
        /// myMap control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl myMap;
    }
}
