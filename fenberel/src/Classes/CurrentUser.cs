/*
 * Exposes static properties that store per-user values in the ASP.NET session and one shared
 * client in application state, plus a helper that maps a job progress state to an image path. Each
 * accessor reads HttpContext.Current, so it needs a current request, and the session properties
 * also need session state. BookingTransfers writes BookedJob after saving a job and reads it back
 * when listing legs and posting the payment.
 */
using System;
using TransportEntities;
using TransportProcesses ;
using System.Web;

namespace fenberel.Classes
{
    public class CurrentUser
    {
        public static string System
        {

            get
            {
                // The (string) cast returns null when nothing is stored under this key.
                return (string)HttpContext.Current.Session["System"];
            }
            set
            {
                HttpContext.Current.Session["System"] = value;
            }
        }

        public static string Database
        {
            get
            {
                return (string)HttpContext.Current.Session["Database"];
            }
            set
            {
                HttpContext.Current.Session["Database"] = value;
            }
        }

        /// <summary>
        /// Holds the job returned from the last successful save in this session.
        /// </summary>
        public static job BookedJob
        {
            get
            {
                return (job)HttpContext.Current.Session["BookedJob"];
            }
            set
            {
                HttpContext.Current.Session["BookedJob"] = value;
            }
        }

        
        public static addresses AddressBook
        {
            get
            {
                return (addresses)HttpContext.Current.Session["AddressBook"];
            }
            set
            {
                HttpContext.Current.Session["AddressBook"] = value;
            }
        }

        public static login Login
        {
            get
            {
                if (HttpContext.Current.Session["Login"]  != null)    return ( login ) HttpContext.Current.Session["Login"] ; else return null;
            }
            set
            {
                HttpContext.Current.Session["Login"]= value; 
            }
        }

        /// <summary>
        /// Read-only here and stored in application state, so every session sees the same client.
        /// It returns null when none is stored.
        /// </summary>
        public static client CashUser
        {
            get
            {
                if (HttpContext.Current.Application["CashUser"] != null) return (client)HttpContext.Current.Application["CashUser"]; else return null;

                
            }

        }

        /// <summary>
        /// Unboxing works only when dataValue is a boxed JobProgressState or a value of its
        /// underlying type. Anything else, null included, throws, the empty catch swallows it, and
        /// the state stays None, which gives none.gif.
        /// </summary>
        public static string GetProgressImageName(Object dataValue)
        {
            JobProgressState jps = JobProgressState.None;
            try
            {
                jps = (JobProgressState)dataValue;
            }
            catch { };


            switch (jps)
            {
                case JobProgressState.Complete:
                    return "images/complete.gif";

                case JobProgressState.InProgress:
                    return "images/inprogress.gif";


                case JobProgressState.Waiting:
                    return "images/waiting.gif";

                case JobProgressState.WebBooking:
                    return "images/booking.gif";


                default:
                    return "images/none.gif";
            }
        }


    }
}
