// A small stand-in for the AjaxControlToolkit extenders this project uses, built on System.Web, with
// only the members it uses. The real extenders are client script; these render nothing. Each one takes
// TargetControlID and the typed properties the code sets; any other attribute the markup sets (e.g.
// ExpandControlID, Collapsed, OffsetX, CultureName) is accepted and ignored. MaskedEditValidator
// validates on the server like any validator.
//
// Markup (tag prefix registered for namespace AjaxControlToolkit, assembly AjaxControlToolkit), e.g.
//   <ajax:CalendarExtender ID="cal" runat="server" TargetControlID="txtLegDate" Format="dd/MM/yyyy" />
//   <ajax:MaskedEditExtender ID="m" runat="server" TargetControlID="txtZip" Mask="99999" MaskType="Number" />
//   <ajax:MaskedEditValidator ID="v" runat="server" ControlToValidate="txtZip" ControlExtender="m"
//       IsValidEmpty="false" EmptyValueMessage="Required" InvalidValueMessage="Invalid" ValidationExpression="\d{5}" />
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace AjaxControlToolkit
{
    public enum HoverMenuPopupPosition { Center, Top, Left, Bottom, Right }
    public enum MaskedEditType { None, Date, Number, Time, DateTime }

    /// <summary>Base of the extenders: a Control that renders nothing and accepts any attribute.</summary>
    public abstract class ExtenderControlBase : Control, IAttributeAccessor
    {
        readonly Dictionary<string, string> attributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public string TargetControlID { get; set; }
        string IAttributeAccessor.GetAttribute(string key) { string v; return attributes.TryGetValue(key, out v) ? v : null; }
        void IAttributeAccessor.SetAttribute(string key, string value) { attributes[key] = value; }
        protected override void Render(HtmlTextWriter writer) { }
    }

    public class CalendarExtender : ExtenderControlBase
    {
        public string Format { get; set; }
    }

    public class CollapsiblePanelExtender : ExtenderControlBase { }

    public class HoverMenuExtender : ExtenderControlBase
    {
        public string PopupControlID { get; set; }
        public HoverMenuPopupPosition PopupPosition { get; set; }
    }

    public class MaskedEditExtender : ExtenderControlBase
    {
        public string Mask { get; set; }
        public MaskedEditType MaskType { get; set; }
    }

    public class RoundedCornersExtender : ExtenderControlBase
    {
        public Color Color { get; set; }
        public Color BorderColor { get; set; }
    }

    /// <summary>
    /// Invalid when the value is empty and IsValidEmpty is false (message EmptyValueMessage), or when it does
    /// not wholly match ValidationExpression (message InvalidValueMessage). The message becomes ErrorMessage.
    /// </summary>
    public class MaskedEditValidator : BaseValidator
    {
        public MaskedEditValidator() { IsValidEmpty = true; EnableClientScript = false; }
        public string ControlExtender { get; set; }
        public bool IsValidEmpty { get; set; }
        public string EmptyValueMessage { get; set; }
        public string InvalidValueMessage { get; set; }
        public string ValidationExpression { get; set; }

        protected override bool EvaluateIsValid()
        {
            string value = (GetControlValidationValue(ControlToValidate) ?? "").Trim();
            if (value.Length == 0)
            {
                if (!IsValidEmpty && EmptyValueMessage != null) ErrorMessage = EmptyValueMessage;
                return IsValidEmpty;
            }
            if (string.IsNullOrEmpty(ValidationExpression) || Regex.IsMatch(value, "^(?:" + ValidationExpression + ")$")) return true;
            if (InvalidValueMessage != null) ErrorMessage = InvalidValueMessage;
            return false;
        }
    }
}
