/*
 * Writes marketing image records into a SQLite table and reads them back, using the shared
 * Data.Connection. SaveFromJson maps one JSON object (not an array) into an ImageMarketing and
 * wraps it in a one-item list. It then writes that list inside a transaction through save. save
 * forces the key to 0, so each save overwrites the row at _id 0, which is the row get() reads
 * back. Every method locks Data.Connection, the same lock the other table classes take, so
 * database access is serialized across tables. Nested locks on the same thread are allowed because
 * C# locks are reentrant.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Json;
using SQLite;
using WS_SOLVEREN;

namespace DataAccess
{
    class ImageMarketing_BD


    {
        private SQLiteConnection db;

        /// <summary>
        /// Single instance built by the static constructor the first time the class is used; every
        /// static method goes through its db.
        /// </summary>
        public static ImageMarketing_BD me;
        public static string TABLE_NAME = "ImageMarketing";
        static ImageMarketing_BD()
        {
            me = new ImageMarketing_BD();
        }

        //Constructeur
        public ImageMarketing_BD()
        {
            // Borrows the shared connection instead of opening its own, so every table class here
            // works on the same SQLite handle.
            db = Data.Connection;
        }
        public static void SaveFromJson(JsonValue jsonDoc)
        {
            // When WebService_Solveren.isOnError flags the document, nothing is read or written.
            if (WebService_Solveren.isOnError(jsonDoc)) return;

            List<ImageMarketing> list = new List<ImageMarketing>();


            ImageMarketing o = new ImageMarketing();


            // Each field is copied only when its key is present, so a missing key leaves null for
            // strings and 0 for numbers. The id read here is only logged, because save replaces it
            // with 0.
            if (jsonDoc.ContainsKey("id_imagemarketing")) { o.id_imagemarketing = (int)jsonDoc["id_imagemarketing"]; } else { }
            if (jsonDoc.ContainsKey("base64_1")) { o.base64_1 = (string)jsonDoc["base64_1"]; } else { }
            if (jsonDoc.ContainsKey("base64_2")) { o.base64_2 = (string)jsonDoc["base64_2"]; } else { }
            if (jsonDoc.ContainsKey("url_complete")) { o.UrlComplete = (string)jsonDoc["url_complete"]; } else { }
            if (jsonDoc.ContainsKey("date_publication")) { o.DatePublication = (string)jsonDoc["date_publication"]; } else { }
            if (jsonDoc.ContainsKey("width_image_1"))
            {
                // A dimension that is present but null is skipped and stays 0; otherwise it is
                // read as a string and converted by StringToDouble.
                if (jsonDoc["width_image_1"] != null)
                {
                    o.WidthImage1 = WebService_Solveren.StringToDouble((string)jsonDoc["width_image_1"]);
                }
            }
            else
            { }
            if (jsonDoc.ContainsKey("width_image_2"))
            {
                if (jsonDoc["width_image_2"] != null)
                {
                    o.WidthImage2 = WebService_Solveren.StringToDouble((string)jsonDoc["width_image_2"]);
                }
            }
            else
            { }
            if (jsonDoc.ContainsKey("height_image_1"))
            {
                if (jsonDoc["height_image_1"] != null)
                {
                    o.HeightImage1 = WebService_Solveren.StringToDouble((string)jsonDoc["height_image_1"]);
                }
            }
            else
            { }
            if (jsonDoc.ContainsKey("height_image_2"))
            {
                if (jsonDoc["height_image_2"] != null)
                {
                    o.HeightImage2 = WebService_Solveren.StringToDouble((string)jsonDoc["height_image_2"]);
                }
            }
            else
            { }



            list.Add(o);

            lock (Data.Connection)
            {
                // A failed row rolls the whole batch back and its error is thrown again.
                me.db.RunInTransaction(() =>
                {
                    foreach (ImageMarketing item in list)
                    {
                        System.Console.WriteLine("Save : " + item.id_imagemarketing + " / " + item.UrlComplete + " / " + item.DatePublication);
                        ImageMarketing_BD.save(item);
                    }
                });
            }
            return;
        }
        #region utils

        public static string Base64Decode(string base64EncodedData)
        {
            // Decodes the base64 text to bytes and reads them as UTF-8; malformed input makes
            // Convert.FromBase64String throw FormatException.
            var base64EncodedBytes = Convert.FromBase64String(base64EncodedData);
            return Encoding.UTF8.GetString(base64EncodedBytes);
        }
        #endregion

        //CRUD
        public static ImageMarketing get()
        {
            // save() always writes at _id 0, so this returns the last saved record, or null if
            // none has been saved yet.
            return getById(0);
        }

        public static ImageMarketing getById(int id)
        {
            // Filters on the _id column mapped from id_imagemarketing; returns null when no row
            // matches, otherwise the first row.
            string sql = "select * from " + ImageMarketing_BD.TABLE_NAME + " where _id = " + id + "";

            lock (Data.Connection)
            {
                IList<ImageMarketing> res = me.db.Query<ImageMarketing>(
                    sql);
                if (res.Count == 0)
                {
                    return null;
                }

                return res.First();
            }
        }

        //GetList
        public static List<ImageMarketing> getList()
        {
            lock (Data.Connection)
            {
                return me.db.Table<ImageMarketing>().Select(i => i).ToList();
            }
        }

        //GetCount
        public static int getCount()
        {
            Console.WriteLine("TABLE_NAME : " + ImageMarketing_BD.TABLE_NAME);
            string sql = "select COUNT(1) from " + ImageMarketing_BD.TABLE_NAME;

            lock (Data.Connection)
            {
                return me.db.ExecuteScalar<int>(sql);
            }
        }

        //Save or update
        public static int save(ImageMarketing item)
        {
            // Setting the key to 0 makes InsertOrReplace overwrite the same row on every call
            // instead of adding a new one, whatever id came from the JSON.
            item.id_imagemarketing = 0;

            lock (Data.Connection)
            {
                me.db.InsertOrReplace(item);
                return item.id_imagemarketing;
            }
        }
    }
}
