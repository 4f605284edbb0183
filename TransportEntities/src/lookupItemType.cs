/*
 * Lookup item kinds as bit flags, so both together give 3.
 */
using System;

namespace TransportEntities
{
	[Flags]
	public enum lookupItemType
	{
		postcode = 1,
        DeliveryServiceChargeType=2
	}
}
