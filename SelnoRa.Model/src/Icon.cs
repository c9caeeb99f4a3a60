/*
 * Holds an icon's name, colour and link as a plain value type.
 */
namespace SelnoRa.Model {
    public struct Icon {
        public string Name;
        public string Color;
        public string Href;
    }

}
