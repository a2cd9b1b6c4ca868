/*
 * Uses reflection to match column names to public property names when turning DataTable rows into
 * objects. It also builds attribute-style XML and DataSet or DataTable copies of lists, reads a
 * file as text, and shifts dates between UTC and US Eastern time. The two row-to-object
 * conversions differ: ToList ignores case, skips values that can't be assigned and returns null
 * for an empty table, while ToListof needs exact names, throws on a bad assignment and returns an
 * empty list.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Schema;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace ELVABEX.Web.Helper.Helper
{

    public static class ExtensionMethods
    {

        /// <summary>
        /// convert a data table to list of generic objects
        /// </summary>
        /// <param name="table">table that should be converted to list</param>
        /// <returns>List of generic objects</returns>
        public static List<T> ToList<T>(this DataTable dt) where T : class, new()
        {
            List<T> list = new List<T>();

            // A null table, or one with no rows, gives null rather than an empty list, so callers
            // must check for null.
            if (dt != null && dt.Rows.Count > 0)
            {
                list.AddRange((from DataRow row in dt.Rows select ConvertDataRowToGenericType<T>(row)).ToList());
            }
            else
            {
                list = null;
            }
            return list;
        }
        private static T ConvertDataRowToGenericType<T>(DataRow row) where T : class, new()
        {
            Type type = typeof(T);

            T entity = new T();

            foreach (DataColumn dc in row.Table.Columns)
            {
                object value = row[dc.ColumnName];

                if (value == DBNull.Value)
                    value = null;

                // The lookup ignores case, so a USERNAME column fills a UserName property; columns
                // with no writable match are skipped.
                PropertyInfo pInfo =
                    type.GetProperty(dc.ColumnName, BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.Instance);
                // DBNull has already become null. A value whose type doesn't fit, such as a
                // decimal column read into an int property, throws in SetValue; the exception is
                // swallowed and the property keeps its default.
                try
                {
                    if (pInfo != null && pInfo.CanWrite)
                    {
                        pInfo.SetValue(entity, value, null);
                    }
                }
                catch (Exception)
                {


                }

            }

            return entity;

        }

        public static string GetHtml(string pathToHtmlFile)
        {
            string html;
            // Reads the whole file as text while letting other readers open it too; a missing file
            // throws FileNotFoundException.
            using (FileStream fs = System.IO.File.Open(pathToHtmlFile, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                using (StreamReader sr = new StreamReader(fs))
                {
                    html = sr.ReadToEnd();
                }
            }

            return html;
        }
        /// <summary>
        /// Writes "Name:value#" for each public property, so A = 1 and B = "x" give "A:1#B:x#", and
        /// a null value leaves just "Name:#".
        /// </summary>
        public static string ConconateParameters<T>(T tclassName)
        {
            var parameters = new StringBuilder();
            foreach (var property in tclassName.GetType().GetProperties())
            {
                parameters.Append(property.Name + ":" + property.GetValue(tclassName, null) + "#");
            }
            return parameters.ToString();
        }

        public static List<T> ToListof<T>(this DataTable dt) // T is genric
        {
            var columnNames = dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToList();
            var objectProperties = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance);
            var list = dt.AsEnumerable().Select(dataRow =>
            {
                var entity = Activator.CreateInstance<T>();
                // Only properties whose names exactly match a column and whose cells aren't DBNull
                // are set, so null cells keep the property's default.
                foreach (var property in objectProperties.Where(property => columnNames.Contains(property.Name) && dataRow[property.Name] != DBNull.Value))
                {
                    property.SetValue(entity, dataRow[property.Name], null);
                }
                return entity;
            }).ToList();
            return list;
        }

        /// <summary>
        /// Wraps the items in ROOT, with one empty ROW element per item and one escaped attribute
        /// per public property; null values give an empty attribute.
        /// </summary>
        public static string CreateXML<T>(this IList<T> list)
        {
            Type type = typeof(T);
            StringBuilder Xmldata = new StringBuilder();
            Xmldata.Append("<ROOT>");
            foreach (T item in list)
            {
                string data = "";
                foreach (PropertyInfo prop in type.GetProperties())
                {
                    if (prop.GetValue(item) != null)
                    {
                        data += " " + prop.Name + " = '" + System.Security.SecurityElement.Escape(prop.GetValue(item, null).ToString()) + "'";
                    }
                    else
                        data += " " + prop.Name + " = '" + DBNull.Value.ToString() + "'";
                }

                Xmldata.Append("<ROW" + data + ">");
                Xmldata.Append("</ROW>");
            }
            Xmldata.Append("</ROOT>");

            return Xmldata.ToString();

        }

        /// <summary>
        /// Writes ROW elements without a ROOT wrapper and adds a ROWID to each. With Index 0, rows
        /// are numbered from 1, so three items get 1, 2 and 3; any other Index is written on every
        /// row, so Index 7 gives 7, 7 and 7.
        /// </summary>
        public static string CreateXMLWithRowNumber<T>(this IList<T> list, int Index = 0)
        {
            Type type = typeof(T);
            StringBuilder Xmldata = new StringBuilder();
            int j = 0;
            foreach (T item in list)
            {
                if (Index == 0)
                {
                    j++;
                }
                else
                {
                    j = Index;
                }
                string data = "";
                foreach (PropertyInfo prop in type.GetProperties())
                {
                    if (prop.GetValue(item) != null)
                    {
                        data += " " + prop.Name + " = '" + System.Security.SecurityElement.Escape(prop.GetValue(item, null).ToString()) + "'";
                    }
                    else
                        data += " " + prop.Name + " = '" + DBNull.Value.ToString() + "'";
                }

                Xmldata.Append("<ROW" + data + " ROWID ='" + j + "'>");
                Xmldata.Append("</ROW>");
            }
            return Xmldata.ToString();

        }

        public static DataSet ToDataSet<T>(this IList<T> list)
        {
            Type elementType = typeof(T);
            DataSet ds = new DataSet();
            DataTable t = new DataTable();
            ds.Tables.Add(t);

            //add a column to table for each public property on T
            foreach (var propInfo in elementType.GetProperties())
            {
                // Nullable types are unwrapped because DataColumn rejects Nullable<T>; an int?
                // property gives an Int32 column, and its nulls are stored as DBNull below.
                t.Columns.Add(propInfo.Name, Nullable.GetUnderlyingType(propInfo.PropertyType) ?? propInfo.PropertyType);

            }

            //go through each property on T and add each value to the table
            foreach (T item in list)
            {
                DataRow row = t.NewRow();

                foreach (var propInfo in elementType.GetProperties())
                {
                    row[propInfo.Name] = propInfo.GetValue(item, null) ?? DBNull.Value;
                }

                t.Rows.Add(row);
            }
            return ds;
        }


        public static DataTable ConvertListsToDataTable<T>(List<T> Report)
        {
            // The table is named after T, and its columns are added with no type, so they default
            // to string. Row values go in by position, which lines up because the same property
            // array built the columns.
            DataTable dt = new DataTable(typeof(T).Name);

            PropertyInfo[] objectProperties = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (PropertyInfo col in objectProperties)
                dt.Columns.Add(col.Name);
            foreach (T item in Report)
            {
                object[] objArray = new object[objectProperties.Length];
                for (int i = 0; i < objectProperties.Length; i++)
                    objArray[i] = objectProperties[i].GetValue(item, null);
                dt.Rows.Add(objArray);
            }
            return dt;
        }
        // Converting a UTC DateTime to Eastern time --> date.ToDateTimeEST()
        public static DateTime ToDateTimeEST(this object obj)
        {

            // Treats the value as UTC and converts it to Eastern time, with daylight saving
            // applied; null means now. So 12:00 UTC gives 07:00 in January and 08:00 in July. A
            // Local-kind value throws ArgumentException, and a host without the Eastern Standard
            // Time zone throws TimeZoneNotFoundException.
            if (obj == null)
            { obj = DateTime.UtcNow; }

            DateTime date = Convert.ToDateTime(obj);
            TimeZoneInfo easternZone = TimeZoneInfo.FindSystemTimeZoneById("Eastern Standard Time");

            return TimeZoneInfo.ConvertTimeFromUtc(date, easternZone);

        }

        // retuned DateTime object  in UTC  - examaple  --> date.ToDateTimeUTC()
        public static DateTime? ToDateTimeUTC(this object obj)
        {
            // Reads the value as Eastern time and converts it to UTC, so 07:00 in January gives
            // 12:00. Null gives null rather than the current time.
            DateTime? result = null;
            if (obj == null)
            {
                result = null;
            }
            else
            {
                DateTime date = Convert.ToDateTime(obj);
                TimeZoneInfo easternZone = TimeZoneInfo.FindSystemTimeZoneById("Eastern Standard Time");
                result = TimeZoneInfo.ConvertTimeToUtc(date, easternZone);

            }
            return result;
        }

    }

}
