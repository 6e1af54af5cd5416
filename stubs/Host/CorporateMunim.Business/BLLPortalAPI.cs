// Stand-in for the host ERP's CorporateMunim.Business: reads the leads of the IndiaMart and TradeIndia
// APIs, or of a lead file, into a table of one row per lead, a string column per key and
// isAnyValidation; an error of the portal gives one row with isAnyValidation true and its Message.
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using Newtonsoft.Json.Linq;
using VellaNo.Global;

namespace VellaNo.Business.Logic
{
    public class BLLPortalAPI
    {
        /// <summary>IndiaMart: {"CODE":200,"RESPONSE":[leads]}, or another CODE with a MESSAGE.</summary>
        public static DataTable GET(string uri, DataTable mapping, short captionSetId, GlobalRepository.GridNames gridName, string[] sessionDetails)
        {
            JObject answer = JObject.Parse(Download(uri));
            if ((int?)answer["CODE"] != 200)
            {
                return Validation((string)answer["MESSAGE"] ?? answer.ToString());
            }
            return Leads(((JArray)answer["RESPONSE"]).Children<JObject>());
        }

        /// <summary>TradeIndia: an array of leads, or an error object.</summary>
        public static DataTable GETTradeIndia(string uri, DataTable mapping, short captionSetId, GlobalRepository.GridNames gridName, string[] sessionDetails)
        {
            JToken answer = JToken.Parse(Download(uri));
            if (answer.Type != JTokenType.Array)
            {
                return Validation((string)answer["error"] ?? (string)answer["message"] ?? answer.ToString());
            }
            return Leads(answer.Children<JObject>());
        }

        /// <summary>The leads of the XML file named by the uri's part before '?': an element per lead.</summary>
        public static DataTable GETXML(string uri, DataTable mapping, short captionSetId, GlobalRepository.GridNames gridName, string[] sessionDetails)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(uri.Split('?')[0]);
            return Leads(xmlDoc.DocumentElement.ChildNodes.OfType<XmlElement>()
                .Select(l => l.ChildNodes.OfType<XmlElement>().Select(k => new KeyValuePair<string, string>(k.Name, k.InnerText))));
        }

        static string Download(string uri)
        {
            using (WebClient client = new WebClient { Encoding = Encoding.UTF8 })
            {
                return client.DownloadString(uri);
            }
        }

        static DataTable Leads(IEnumerable<JObject> leads)
        {
            return Leads(leads.Select(l => l.Properties().Select(p => new KeyValuePair<string, string>(p.Name, Text(p.Value)))));
        }

        static string Text(JToken value)
        {
            return value.Type == JTokenType.Null ? null : value.Type == JTokenType.String ? (string)value : value.ToString(Newtonsoft.Json.Formatting.None);
        }

        /// <summary>No lead gives a table without columns.</summary>
        static DataTable Leads(IEnumerable<IEnumerable<KeyValuePair<string, string>>> leads)
        {
            DataTable dt = new DataTable();
            foreach (var lead in leads)
            {
                if (dt.Columns.Count == 0)
                {
                    dt.Columns.Add("isAnyValidation", typeof(bool));
                }
                DataRow dr = dt.NewRow();
                dr["isAnyValidation"] = false;
                foreach (var key in lead)
                {
                    if (!dt.Columns.Contains(key.Key))
                    {
                        dt.Columns.Add(key.Key, typeof(string));
                    }
                    dr[key.Key] = (object)key.Value ?? System.DBNull.Value;
                }
                dt.Rows.Add(dr);
            }
            return dt;
        }

        static DataTable Validation(string message)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("isAnyValidation", typeof(bool));
            dt.Columns.Add("Message", typeof(string));
            dt.Rows.Add(true, message);
            return dt;
        }
    }
}
