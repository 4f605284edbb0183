/*
 * Holds a list of backup entities and turns the unsaved ones into an XML string under a backups
 * root element.
 */
using System;
using System.Collections;
using System.Data;
using System.Xml;
using System.Xml.Serialization;

namespace TransportEntities {
   /// <summary>
   /// Summary description for backups.
   /// </summary>
   [Serializable]
   public class backups : ArrayList {

      public backups() {
      }

      /// <summary>
      /// Each table row becomes one backup, in row order; an empty table gives an empty list.
      /// </summary>
      public backups( DataTable datatableBackups ) {
         foreach( DataRow datarowBackup in datatableBackups.Rows ) {
            this.Add( new backup( datarowBackup ) );
         }
      }

      public string ToXML() {
         // backup list
         XmlDocument xmlBackupList = new XmlDocument();
         xmlBackupList.LoadXml( "<backups></backups>" );
         XmlNode xmlNodeBackup;
         foreach( backup myBackup in this ) {
            // Backups whose Saved flag is set are skipped, so with none unsaved the result is just
            // the empty root element.
            if( !myBackup.Saved ) {
               xmlNodeBackup = xmlBackupList.CreateNode( XmlNodeType.Element, "backup", "" );
               myBackup.UpdateXml( xmlNodeBackup, xmlBackupList );
               xmlBackupList.DocumentElement.AppendChild( xmlNodeBackup );
            }
         }
         return xmlBackupList.OuterXml;

      }

   }
}
