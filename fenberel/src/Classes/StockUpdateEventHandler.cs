/*
 * Declares the callback signature for handlers receiving a stockActions value.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using TransportEntities;

namespace fenberel.Classes
{
    public delegate void StockUpdateEventHandler(TransportEntities.stockActions s);
}
