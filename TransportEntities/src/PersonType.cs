/*
 * Person kinds, each non-zero value a distinct power of two from 1 to 512.
 */
using System.Xml.Serialization;

namespace TransportEntities
{
	public	enum PersonType
	{
		Unknown				= 0,
		Operator			= 1,
		Driver				= 2,
		Client				= 4,
		Passenger			= 8,
		Application_Owner	= 16,
		Contact				= 32,
		Engineer			= 64,
    WareHouseMan = 128,
    Staff = 256,
    AgencyClient = 512
	}
}
