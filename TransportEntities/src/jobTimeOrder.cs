/*
 * Sorts jobs latest first: a job whose summary Time from GetSummary(Guid.Empty) is later compares
 * as smaller, and equal times give 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace TransportEntities
{
public class jobTimeOrder : IComparer<job>
{
	#region IComparer Members

	public int Compare(job x, job y)
	{
		if(x.GetSummary(Guid.Empty).Time > y.GetSummary(Guid.Empty).Time)
		{
			return -1;
		}
		else if(x.GetSummary(Guid.Empty).Time < y.GetSummary(Guid.Empty).Time)
		{
			return 1;
		}
		return 0;
	}

	#endregion

}

}
