/*
 * Declares the callback signature for handlers receiving one address item.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using TransportEntities;

namespace fenberel.Controls
{
   public delegate void AddressObjEventHandler(TransportEntities.address Item);
}
