using System;
using System.Collections.Generic;
using SelnoRa.Framework;

namespace SelnoRa.Model.MapServer
{
    // https://www.here.com/docs/bundle/map-tile-api-developer-guide/page/README.html
    public class HereCopyright
    {
        #region private members
        private SimpleJson.JsonObject _data;
        #endregion
        #region Creation
        public HereCopyright(string json)
        {
            _data = (SimpleJson.JsonObject)SimpleJson.SimpleJson.DeserializeObject(json);
        }
        #endregion

        #region Public Methods
        public static string BaseCopyright(MapDefs.eTileSource tileSource)
        {
            // The year comes from the local clock at each call.
            return string.Format("© {0} HERE", DateTime.Now.Year);
        }
        public string GetCopyright(MapDefs.eTileSource tileSource, LatLon latLon, int zoom)
        {
            string retVal = BaseCopyright(tileSource);
            // With no parsed data, only the base text is returned.
            if (_data == null)
            {
                return retVal;
            }
            try
            {
                string[] resources = GetResources(tileSource);

                foreach (string resource in resources)
                {
                    List<string> copyrights = GetCopyrights(resource, latLon, zoom);
                    foreach (string copyright in copyrights)
                    {
                        retVal = retVal + ", " + copyright;
                    }
                }
            }
            catch (Exception )
            {}
            return retVal;
        }
        #endregion


        #region Internal: parse data
        private string[] GetResources(MapDefs.eTileSource tileSource)
        {
            // Expects resources.base.styles to hold an array of strings under the chosen style
            // name; any other shape fails here, and GetCopyright then returns the text built so
            // far.
            SimpleJson.JsonObject resources = (SimpleJson.JsonObject)((SimpleJson.JsonObject)_data["resources"])["base"];

            SimpleJson.JsonObject styles = (SimpleJson.JsonObject)resources["styles"];
            // HereMapsAerial reads the "satellite.day" list; every other source reads
            // "explore.day".
            string arrayName = tileSource == MapDefs.eTileSource.HereMapsAerial ? "satellite.day" : "explore.day";
            SimpleJson.JsonArray satellites = (SimpleJson.JsonArray)styles[arrayName];
            string[] retVal = new string[satellites.Count];
            for (int i = 0; i < satellites.Count; i++)
            {
                retVal[i] = (string)satellites[i];
            }

            return retVal;
        }

        private List<string> GetCopyrights(string resource, LatLon latLon, int zoom)
        {
            List<string> retVal = new List<string>();
            SimpleJson.JsonArray copyrights = (SimpleJson.JsonArray)((SimpleJson.JsonObject)_data["copyrights"])[resource];

            foreach (SimpleJson.JsonObject copyright in copyrights)
            {
                int minlevel = Convert.ToInt32(copyright["minLevel"]);
                int maxLevel = Convert.ToInt32(copyright["maxLevel"]);
                // Both zoom limits are inclusive: minLevel 5 and maxLevel 10 accept zooms 5
                // through 10.
                if (zoom >= minlevel && zoom <= maxLevel)
                {
                    SimpleJson.JsonArray boundingBoxes = (SimpleJson.JsonArray)copyright["boundingBoxes"];
                    foreach (SimpleJson.JsonObject boundingBox in boundingBoxes)
                    {
                        double east = Convert.ToDouble(boundingBox["east"]);
                        double west = Convert.ToDouble(boundingBox["west"]);
                        // Longitude is tested first, and latitude is read only for boxes that
                        // pass; all four edges are inclusive.
                        if (latLon.Lon <= east && latLon.Lon >= west)
                        {
                            double north = Convert.ToDouble(boundingBox["north"]);
                            double south = Convert.ToDouble(boundingBox["south"]);
                            if (latLon.Lat <= north && latLon.Lat >= south)
                            {
                                string copyrightText = (string)copyright["copyrightText"];
                                retVal.Add(copyrightText);
                                // Stopping at the first matching box adds an entry's text once,
                                // even when several of its boxes hold the point.
                                break;
                            }
                        }
                    }
                }
            }

            return retVal;
        }
        #endregion
    }
}
