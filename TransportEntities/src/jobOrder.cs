/*
 * Compares two jobLeg objects by Order, ascending. MoveUp and MoveDown use it to re-sort legs
 * after orders are rewritten.
 */
using System.Collections;

namespace TransportEntities
{
/// <summary>
/// inherited Icomparer object
/// </summary>
public class jobOrder : IComparer
{
    #region IComparer Members

    int IComparer.Compare(object x, object y)
    {
        CaseInsensitiveComparer c = new CaseInsensitiveComparer();
        return c.Compare((x as jobLeg).Order, (y as jobLeg).Order);
    }

    #endregion

} // class jobOrder

}
