/*
 * Holds a fixed table of country records keyed by three-letter code and answers lookups,
 * validation, normalisation and listing against it. The static constructor fills the three-letter
 * table from a literal list, in which many countries appear under two three-letter codes that
 * share one two-letter code. It then derives a two-letter-to-three-letter map from that table. Get
 * resolves a two-letter code through that map before reading the main table, and Sanitise relies
 * on Get to turn two-letter input into three-letter form. Validate reads both maps directly, and
 * List copies out every record; after the static constructor, the members here only read the two
 * maps.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using SelnoRa.Model;

namespace SelnoRa.Model
{
    /// <summary>
    /// Utility class to validate and list country codes. 
    /// </summary>
    public static class Countries
    {
        /// <summary>
        /// Maps each two-letter code to one three-letter key of countries3. It is created by the
        /// field initializer, which runs before the static constructor body, so the loop there can
        /// write into it. Several records share a two-letter code, so this map holds fewer entries
        /// than countries3, and each two-letter code points at just one of its aliases. Every value
        /// here is a key of countries3, because it is copied from a record's Code3 and each Code3
        /// in the list equals its own key.
        /// </summary>
        private static Dictionary<string, string> two2three = new Dictionary<string, string>(); // {XX : YYY}
        /// <summary>
        /// The master table, keyed by three-letter code, where each value's Code3 equals its key.
        /// Aliases are separate records with their own key, so "DZA" and "ALG" are two entries that
        /// both carry Code2 "DZ" and Name "Algeria". Keys use the default string comparer, which is
        /// ordinal and case-sensitive, so every lookup here expects exactly upper-case input with
        /// no surrounding spaces.
        /// </summary>
        private static Dictionary<string, Country> countries3; // {XXX : Country}

        /// <summary>
        /// The runtime runs this at most once, before any member of the class is first used. The
        /// collection initializer calls Add for each pair, so a repeated three-letter key throws
        /// ArgumentException here. That surfaces as TypeInitializationException on every later
        /// access and leaves the class unusable. A new entry must therefore use a key not already
        /// present and should keep Code3 equal to its key. Two records may share a Code2 without
        /// error, because the loop below assigns through the indexer.
        /// </summary>
        static Countries()
        {
            // Load additional countries here - list grabbed from World Sailing site
            countries3 = new Dictionary<string, Country>()
        {
            {"AFG", new Country(){Code3="AFG", Code2="AF", Name="Afghanistan"}},
            {"ALB", new Country(){Code3="ALB", Code2="AL", Name="Albania"}},
            {"DZA", new Country(){Code3="DZA", Code2="DZ", Name="Algeria"}},
            {"ALG", new Country(){Code3="ALG", Code2="DZ", Name="Algeria"}},
            {"ASM", new Country(){Code3="ASM", Code2="AS", Name="American Samoa"}},
            {"ASA", new Country(){Code3="ASA", Code2="AS", Name="American Samoa"}},
            {"AND", new Country(){Code3="AND", Code2="AD", Name="Andorra"}},
            {"AGO", new Country(){Code3="AGO", Code2="AO", Name="Angola"}},
            {"ANG", new Country(){Code3="ANG", Code2="AO", Name="Angola"}},
            {"AIA", new Country(){Code3="AIA", Code2="AI", Name="Anguilla"}},
            {"ATA", new Country(){Code3="ATA", Code2="AQ", Name="Antarctica"}},
            {"ATG", new Country(){Code3="ATG", Code2="AG", Name="Antigua and Barbuda"}},
            {"ANT", new Country(){Code3="ANT", Code2="AG", Name="Antigua and Barbuda"}},
            {"ARG", new Country(){Code3="ARG", Code2="AR", Name="Argentina"}},
            {"ARM", new Country(){Code3="ARM", Code2="AM", Name="Armenia"}},
            {"ABW", new Country(){Code3="ABW", Code2="AW", Name="Aruba"}},
            {"ARU", new Country(){Code3="ARU", Code2="AW", Name="Aruba"}},
            {"AUS", new Country(){Code3="AUS", Code2="AU", Name="Australia"}},
            {"AUT", new Country(){Code3="AUT", Code2="AT", Name="Austria"}},
            {"AZE", new Country(){Code3="AZE", Code2="AZ", Name="Azerbaijan"}},
            {"BHS", new Country(){Code3="BHS", Code2="BS", Name="Bahamas"}},
            {"BAH", new Country(){Code3="BAH", Code2="BS", Name="Bahamas"}},
            {"BHR", new Country(){Code3="BHR", Code2="BH", Name="Bahrain"}},
            {"BRN", new Country(){Code3="BRN", Code2="BH", Name="Bahrain"}},
            {"BGD", new Country(){Code3="BGD", Code2="BD", Name="Bangladesh"}},
            {"BAN", new Country(){Code3="BAN", Code2="BD", Name="Bangladesh"}},
            {"BRB", new Country(){Code3="BRB", Code2="BB", Name="Barbados"}},
            {"BAR", new Country(){Code3="BAR", Code2="BB", Name="Barbados"}},
            {"BLR", new Country(){Code3="BLR", Code2="BY", Name="Belarus"}},
            {"BEL", new Country(){Code3="BEL", Code2="BE", Name="Belgium"}},
            {"BLZ", new Country(){Code3="BLZ", Code2="BZ", Name="Belize"}},
            {"BIZ", new Country(){Code3="BIZ", Code2="BZ", Name="Belize"}},
            {"BEN", new Country(){Code3="BEN", Code2="BJ", Name="Benin"}},
            {"BMU", new Country(){Code3="BMU", Code2="BM", Name="Bermuda"}},
            {"BER", new Country(){Code3="BER", Code2="BM", Name="Bermuda"}},
            {"BTN", new Country(){Code3="BTN", Code2="BT", Name="Bhutan"}},
            {"BHU", new Country(){Code3="BHU", Code2="BT", Name="Bhutan"}},
            {"BOL", new Country(){Code3="BOL", Code2="BO", Name="Bolivia (Plurinational State of)"}},
            {"BES", new Country(){Code3="BES", Code2="BQ", Name="Bonaire, Sint Eustatius and Saba"}},
            {"BIH", new Country(){Code3="BIH", Code2="BA", Name="Bosnia and Herzegovina"}},
            {"BWA", new Country(){Code3="BWA", Code2="BW", Name="Botswana"}},
            {"BOT", new Country(){Code3="BOT", Code2="BW", Name="Botswana"}},
            {"BVT", new Country(){Code3="BVT", Code2="BV", Name="Bouvet Island"}},
            {"BRA", new Country(){Code3="BRA", Code2="BR", Name="Brazil"}},
            {"IOT", new Country(){Code3="IOT", Code2="IO", Name="British Indian Ocean Territory"}},
            {"BRU", new Country(){Code3="BRU", Code2="BN", Name="Brunei Darussalam"}},
            {"BGR", new Country(){Code3="BGR", Code2="BG", Name="Bulgaria"}},
            {"BUL", new Country(){Code3="BUL", Code2="BG", Name="Bulgaria"}},
            {"BFA", new Country(){Code3="BFA", Code2="BF", Name="Burkina Faso"}},
            {"BUR", new Country(){Code3="BUR", Code2="BF", Name="Burkina Faso"}},
            {"BDI", new Country(){Code3="BDI", Code2="BI", Name="Burundi"}},
            {"CPV", new Country(){Code3="CPV", Code2="CV", Name="Cabo Verde"}},
            {"KHM", new Country(){Code3="KHM", Code2="KH", Name="Cambodia"}},
            {"CAM", new Country(){Code3="CAM", Code2="KH", Name="Cambodia"}},
            {"CMR", new Country(){Code3="CMR", Code2="CM", Name="Cameroon"}},
            {"CAN", new Country(){Code3="CAN", Code2="CA", Name="Canada"}},
            {"CYM", new Country(){Code3="CYM", Code2="KY", Name="Cayman Islands"}},
            {"CAY", new Country(){Code3="CAY", Code2="KY", Name="Cayman Islands"}},
            {"CAF", new Country(){Code3="CAF", Code2="CF", Name="Central African Republic"}},
            {"TCD", new Country(){Code3="TCD", Code2="TD", Name="Chad"}},
            {"CHA", new Country(){Code3="CHA", Code2="TD", Name="Chad"}},
            {"CHL", new Country(){Code3="CHL", Code2="CL", Name="Chile"}},
            {"CHI", new Country(){Code3="CHI", Code2="CL", Name="Chile"}},
            {"CHN", new Country(){Code3="CHN", Code2="CN", Name="China"}},
            {"CXR", new Country(){Code3="CXR", Code2="CX", Name="Christmas Island"}},
            {"CCK", new Country(){Code3="CCK", Code2="CC", Name="Cocos (Keeling) Islands"}},
            {"COL", new Country(){Code3="COL", Code2="CO", Name="Colombia"}},
            {"COM", new Country(){Code3="COM", Code2="KM", Name="Comoros"}},
            {"COD", new Country(){Code3="COD", Code2="CD", Name="Congo (the Democratic Republic of)"}},
            {"COG", new Country(){Code3="COG", Code2="CG", Name="Congo"}},
            {"CGO", new Country(){Code3="CGO", Code2="CG", Name="Congo"}},
            {"COK", new Country(){Code3="COK", Code2="CK", Name="Cook Islands"}},
            {"CRI", new Country(){Code3="CRI", Code2="CR", Name="Costa Rica"}},
            {"CRC", new Country(){Code3="CRC", Code2="CR", Name="Costa Rica"}},
            {"HRV", new Country(){Code3="HRV", Code2="HR", Name="Croatia"}},
            {"CRO", new Country(){Code3="CRO", Code2="HR", Name="Croatia"}},
            {"CUB", new Country(){Code3="CUB", Code2="CU", Name="Cuba"}},
            {"CUW", new Country(){Code3="CUW", Code2="CW", Name="Curaçao"}},
            {"CYP", new Country(){Code3="CYP", Code2="CY", Name="Cyprus"}},
            {"CZE", new Country(){Code3="CZE", Code2="CZ", Name="Czechia"}},
            {"CIV", new Country(){Code3="CIV", Code2="CI", Name="Côte d'Ivoire"}},
            {"DNK", new Country(){Code3="DNK", Code2="DK", Name="Denmark"}},
            {"DEN", new Country(){Code3="DEN", Code2="DK", Name="Denmark"}},
            {"DJI", new Country(){Code3="DJI", Code2="DJ", Name="Djibouti"}},
            {"DMA", new Country(){Code3="DMA", Code2="DM", Name="Dominica"}},
            {"DOM", new Country(){Code3="DOM", Code2="DO", Name="Dominican Republic"}},
            {"ECU", new Country(){Code3="ECU", Code2="EC", Name="Ecuador"}},
            {"EGY", new Country(){Code3="EGY", Code2="EG", Name="Egypt"}},
            {"SLV", new Country(){Code3="SLV", Code2="SV", Name="El Salvador"}},
            {"ESA", new Country(){Code3="ESA", Code2="SV", Name="El Salvador"}},
            {"GNQ", new Country(){Code3="GNQ", Code2="GQ", Name="Equatorial Guinea"}},
            {"GEQ", new Country(){Code3="GEQ", Code2="GQ", Name="Equatorial Guinea"}},
            {"ERI", new Country(){Code3="ERI", Code2="ER", Name="Eritrea"}},
            {"EST", new Country(){Code3="EST", Code2="EE", Name="Estonia"}},
            {"SWZ", new Country(){Code3="SWZ", Code2="SZ", Name="Eswatini"}},
            {"ETH", new Country(){Code3="ETH", Code2="ET", Name="Ethiopia"}},
            {"FLK", new Country(){Code3="FLK", Code2="FK", Name="Falkland Islands [Malvinas]"}},
            {"FRO", new Country(){Code3="FRO", Code2="FO", Name="Faroe Islands"}},
            {"FJI", new Country(){Code3="FJI", Code2="FJ", Name="Fiji"}},
            {"FIJ", new Country(){Code3="FIJ", Code2="FJ", Name="Fiji"}},
            {"FIN", new Country(){Code3="FIN", Code2="FI", Name="Finland"}},
            {"FRA", new Country(){Code3="FRA", Code2="FR", Name="France"}},
            {"GUF", new Country(){Code3="GUF", Code2="GF", Name="French Guiana"}},
            {"PYF", new Country(){Code3="PYF", Code2="PF", Name="French Polynesia"}},
            {"ATF", new Country(){Code3="ATF", Code2="TF", Name="French Southern Territories"}},
            {"GAB", new Country(){Code3="GAB", Code2="GA", Name="Gabon"}},
            {"GMB", new Country(){Code3="GMB", Code2="GM", Name="Gambia"}},
            {"GAM", new Country(){Code3="GAM", Code2="GM", Name="Gambia"}},
            {"GEO", new Country(){Code3="GEO", Code2="GE", Name="Georgia"}},
            {"DEU", new Country(){Code3="DEU", Code2="DE", Name="Germany"}},
            {"GER", new Country(){Code3="GER", Code2="DE", Name="Germany"}},
            {"GHA", new Country(){Code3="GHA", Code2="GH", Name="Ghana"}},
            {"GIB", new Country(){Code3="GIB", Code2="GI", Name="Gibraltar"}},
            {"GRC", new Country(){Code3="GRC", Code2="GR", Name="Greece"}},
            {"GRE", new Country(){Code3="GRE", Code2="GR", Name="Greece"}},
            {"GRL", new Country(){Code3="GRL", Code2="GL", Name="Greenland"}},
            {"GRD", new Country(){Code3="GRD", Code2="GD", Name="Grenada"}},
            {"GRN", new Country(){Code3="GRN", Code2="GD", Name="Grenada"}},
            {"GLP", new Country(){Code3="GLP", Code2="GP", Name="Guadeloupe"}},
            {"GUM", new Country(){Code3="GUM", Code2="GU", Name="Guam"}},
            {"GTM", new Country(){Code3="GTM", Code2="GT", Name="Guatemala"}},
            {"GUA", new Country(){Code3="GUA", Code2="GT", Name="Guatemala"}},
            {"GGY", new Country(){Code3="GGY", Code2="GG", Name="Guernsey"}},
            {"GIN", new Country(){Code3="GIN", Code2="GN", Name="Guinea"}},
            {"GUI", new Country(){Code3="GUI", Code2="GN", Name="Guinea"}},
            {"GNB", new Country(){Code3="GNB", Code2="GW", Name="Guinea-Bissau"}},
            {"GBS", new Country(){Code3="GBS", Code2="GW", Name="Guinea-Bissau"}},
            {"GUY", new Country(){Code3="GUY", Code2="GY", Name="Guyana"}},
            {"HTI", new Country(){Code3="HTI", Code2="HT", Name="Haiti"}},
            {"HAI", new Country(){Code3="HAI", Code2="HT", Name="Haiti"}},
            {"HMD", new Country(){Code3="HMD", Code2="HM", Name="Heard Island and McDonald Islands"}},
            {"VAT", new Country(){Code3="VAT", Code2="VA", Name="Holy See"}},
            {"HND", new Country(){Code3="HND", Code2="HN", Name="Honduras"}},
            {"HON", new Country(){Code3="HON", Code2="HN", Name="Honduras"}},
            {"HKG", new Country(){Code3="HKG", Code2="HK", Name="Hong Kong"}},
            {"HUN", new Country(){Code3="HUN", Code2="HU", Name="Hungary"}},
            {"ISL", new Country(){Code3="ISL", Code2="IS", Name="Iceland"}},
            {"IND", new Country(){Code3="IND", Code2="IN", Name="India"}},
            {"IDN", new Country(){Code3="IDN", Code2="ID", Name="Indonesia"}},
            {"INA", new Country(){Code3="INA", Code2="ID", Name="Indonesia"}},
            {"IRN", new Country(){Code3="IRN", Code2="IR", Name="Iran (Islamic Republic of)"}},
            {"IRI", new Country(){Code3="IRI", Code2="IR", Name="Iran (Islamic Republic of)"}},
            {"IRQ", new Country(){Code3="IRQ", Code2="IQ", Name="Iraq"}},
            {"IRL", new Country(){Code3="IRL", Code2="IE", Name="Ireland"}},
            {"IMN", new Country(){Code3="IMN", Code2="IM", Name="Isle of Man"}},
            {"ISR", new Country(){Code3="ISR", Code2="IL", Name="Israel"}},
            {"ITA", new Country(){Code3="ITA", Code2="IT", Name="Italy"}},
            {"JAM", new Country(){Code3="JAM", Code2="JM", Name="Jamaica"}},
            {"JPN", new Country(){Code3="JPN", Code2="JP", Name="Japan"}},
            {"JEY", new Country(){Code3="JEY", Code2="JE", Name="Jersey"}},
            {"JOR", new Country(){Code3="JOR", Code2="JO", Name="Jordan"}},
            {"KAZ", new Country(){Code3="KAZ", Code2="KZ", Name="Kazakhstan"}},
            {"KEN", new Country(){Code3="KEN", Code2="KE", Name="Kenya"}},
            {"KIR", new Country(){Code3="KIR", Code2="KI", Name="Kiribati"}},
            {"PRK", new Country(){Code3="PRK", Code2="KP", Name="Korea (the Democratic People's Republic of)"}},
            {"KOR", new Country(){Code3="KOR", Code2="KR", Name="Korea (the Republic of)"}},
            {"KOS", new Country(){Code3="KOS", Code2="XK", Name="Kosovo"}},
            {"KWT", new Country(){Code3="KWT", Code2="KW", Name="Kuwait"}},
            {"KUW", new Country(){Code3="KUW", Code2="KW", Name="Kuwait"}},
            {"KGZ", new Country(){Code3="KGZ", Code2="KG", Name="Kyrgyzstan"}},
            {"LAO", new Country(){Code3="LAO", Code2="LA", Name="Lao People's Democratic Republic"}},
            {"LVA", new Country(){Code3="LVA", Code2="LV", Name="Latvia"}},
            {"LAT", new Country(){Code3="LAT", Code2="LV", Name="Latvia"}},
            {"LBN", new Country(){Code3="LBN", Code2="LB", Name="Lebanon"}},
            {"LSO", new Country(){Code3="LSO", Code2="LS", Name="Lesotho"}},
            {"LES", new Country(){Code3="LES", Code2="LS", Name="Lesotho"}},
            {"LBR", new Country(){Code3="LBR", Code2="LR", Name="Liberia"}},
            {"LBY", new Country(){Code3="LBY", Code2="LY", Name="Libya"}},
            {"LBA", new Country(){Code3="LBA", Code2="LY", Name="Libya"}},
            {"LIE", new Country(){Code3="LIE", Code2="LI", Name="Liechtenstein"}},
            {"LTU", new Country(){Code3="LTU", Code2="LT", Name="Lithuania"}},
            {"LUX", new Country(){Code3="LUX", Code2="LU", Name="Luxembourg"}},
            {"MAC", new Country(){Code3="MAC", Code2="MO", Name="Macao"}},
            {"MDG", new Country(){Code3="MDG", Code2="MG", Name="Madagascar"}},
            {"MAD", new Country(){Code3="MAD", Code2="MG", Name="Madagascar"}},
            {"MWI", new Country(){Code3="MWI", Code2="MW", Name="Malawi"}},
            {"MAW", new Country(){Code3="MAW", Code2="MW", Name="Malawi"}},
            {"MYS", new Country(){Code3="MYS", Code2="MY", Name="Malaysia"}},
            {"MAS", new Country(){Code3="MAS", Code2="MY", Name="Malaysia"}},
            {"MDV", new Country(){Code3="MDV", Code2="MV", Name="Maldives"}},
            {"MLI", new Country(){Code3="MLI", Code2="ML", Name="Mali"}},
            {"MLT", new Country(){Code3="MLT", Code2="MT", Name="Malta"}},
            {"MHL", new Country(){Code3="MHL", Code2="MH", Name="Marshall Islands"}},
            {"MTQ", new Country(){Code3="MTQ", Code2="MQ", Name="Martinique"}},
            {"MRT", new Country(){Code3="MRT", Code2="MR", Name="Mauritania"}},
            {"MTN", new Country(){Code3="MTN", Code2="MR", Name="Mauritania"}},
            {"MUS", new Country(){Code3="MUS", Code2="MU", Name="Mauritius"}},
            {"MRI", new Country(){Code3="MRI", Code2="MU", Name="Mauritius"}},
            {"MYT", new Country(){Code3="MYT", Code2="YT", Name="Mayotte"}},
            {"MEX", new Country(){Code3="MEX", Code2="MX", Name="Mexico"}},
            {"FSM", new Country(){Code3="FSM", Code2="FM", Name="Micronesia (Federated States of)"}},
            {"MDA", new Country(){Code3="MDA", Code2="MD", Name="Moldova (the Republic of)"}},
            {"MCO", new Country(){Code3="MCO", Code2="MC", Name="Monaco"}},
            {"MON", new Country(){Code3="MON", Code2="MC", Name="Monaco"}},
            {"MNG", new Country(){Code3="MNG", Code2="MN", Name="Mongolia"}},
            {"MGL", new Country(){Code3="MGL", Code2="MN", Name="Mongolia"}},
            {"MNE", new Country(){Code3="MNE", Code2="ME", Name="Montenegro"}},
            {"MSR", new Country(){Code3="MSR", Code2="MS", Name="Montserrat"}},
            {"MAR", new Country(){Code3="MAR", Code2="MA", Name="Morocco"}},
            {"MOZ", new Country(){Code3="MOZ", Code2="MZ", Name="Mozambique"}},
            {"MMR", new Country(){Code3="MMR", Code2="MM", Name="Myanmar"}},
            {"MYA", new Country(){Code3="MYA", Code2="MM", Name="Myanmar"}},
            {"NAM", new Country(){Code3="NAM", Code2="NA", Name="Namibia"}},
            {"NRU", new Country(){Code3="NRU", Code2="NR", Name="Nauru"}},
            {"NPL", new Country(){Code3="NPL", Code2="NP", Name="Nepal"}},
            {"NEP", new Country(){Code3="NEP", Code2="NP", Name="Nepal"}},
            {"NED", new Country(){Code3="NED", Code2="NL", Name="Netherlands"}},
            {"NLD", new Country(){Code3="NLD", Code2="NL", Name="Netherlands"}},
            {"NCL", new Country(){Code3="NCL", Code2="NC", Name="New Caledonia"}},
            {"NZL", new Country(){Code3="NZL", Code2="NZ", Name="New Zealand"}},
            {"NIC", new Country(){Code3="NIC", Code2="NI", Name="Nicaragua"}},
            {"NCA", new Country(){Code3="NCA", Code2="NI", Name="Nicaragua"}},
            {"NER", new Country(){Code3="NER", Code2="NE", Name="Niger"}},
            {"NIG", new Country(){Code3="NIG", Code2="NE", Name="Niger"}},
            {"NGA", new Country(){Code3="NGA", Code2="NG", Name="Nigeria"}},
            {"NGR", new Country(){Code3="NGR", Code2="NG", Name="Nigeria"}},
            {"NIU", new Country(){Code3="NIU", Code2="NU", Name="Niue"}},
            {"NFK", new Country(){Code3="NFK", Code2="NF", Name="Norfolk Island"}},
            {"MNP", new Country(){Code3="MNP", Code2="MP", Name="Northern Mariana Islands"}},
            {"NOR", new Country(){Code3="NOR", Code2="NO", Name="Norway"}},
            {"OMN", new Country(){Code3="OMN", Code2="OM", Name="Oman"}},
            {"OMA", new Country(){Code3="OMA", Code2="OM", Name="Oman"}},
            {"PAK", new Country(){Code3="PAK", Code2="PK", Name="Pakistan"}},
            {"PLW", new Country(){Code3="PLW", Code2="PW", Name="Palau"}},
            {"PSE", new Country(){Code3="PSE", Code2="PS", Name="Palestine, State of"}},
            {"PLE", new Country(){Code3="PLE", Code2="PS", Name="Palestine, State of"}},
            {"PAN", new Country(){Code3="PAN", Code2="PA", Name="Panama"}},
            {"PNG", new Country(){Code3="PNG", Code2="PG", Name="Papua New Guinea"}},
            {"PRY", new Country(){Code3="PRY", Code2="PY", Name="Paraguay"}},
            {"PAR", new Country(){Code3="PAR", Code2="PY", Name="Paraguay"}},
            {"PER", new Country(){Code3="PER", Code2="PE", Name="Peru"}},
            {"PHL", new Country(){Code3="PHL", Code2="PH", Name="Philippines"}},
            {"PHI", new Country(){Code3="PHI", Code2="PH", Name="Philippines"}},
            {"PCN", new Country(){Code3="PCN", Code2="PN", Name="Pitcairn"}},
            {"POL", new Country(){Code3="POL", Code2="PL", Name="Poland"}},
            {"PRT", new Country(){Code3="PRT", Code2="PT", Name="Portugal"}},
            {"POR", new Country(){Code3="POR", Code2="PT", Name="Portugal"}},
            {"PRI", new Country(){Code3="PRI", Code2="PR", Name="Puerto Rico"}},
            {"PUR", new Country(){Code3="PUR", Code2="PR", Name="Puerto Rico"}},
            {"QAT", new Country(){Code3="QAT", Code2="QA", Name="Qatar"}},
            {"MKD", new Country(){Code3="MKD", Code2="MK", Name="Republic of North Macedonia"}},
            {"ROU", new Country(){Code3="ROU", Code2="RO", Name="Romania"}},
            {"RUS", new Country(){Code3="RUS", Code2="RU", Name="Russian Federation"}},
            {"RWA", new Country(){Code3="RWA", Code2="RW", Name="Rwanda"}},
            {"REU", new Country(){Code3="REU", Code2="RE", Name="Réunion"}},
            {"BLM", new Country(){Code3="BLM", Code2="BL", Name="Saint Barthélemy"}},
            {"SHN", new Country(){Code3="SHN", Code2="SH", Name="Saint Helena, Ascension and Tristan da Cunha"}},
            {"KNA", new Country(){Code3="KNA", Code2="KN", Name="Saint Kitts and Nevis"}},
            {"SKN", new Country(){Code3="SKN", Code2="KN", Name="Saint Kitts and Nevis"}},
            {"LCA", new Country(){Code3="LCA", Code2="LC", Name="Saint Lucia"}},
            {"MAF", new Country(){Code3="MAF", Code2="MF", Name="Saint Martin (French part)"}},
            {"SPM", new Country(){Code3="SPM", Code2="PM", Name="Saint Pierre and Miquelon"}},
            {"VCT", new Country(){Code3="VCT", Code2="VC", Name="Saint Vincent and the Grenadines"}},
            {"VIN", new Country(){Code3="VIN", Code2="VC", Name="Saint Vincent and the Grenadines"}},
            {"WSM", new Country(){Code3="WSM", Code2="WS", Name="Samoa"}},
            {"SAM", new Country(){Code3="SAM", Code2="WS", Name="Samoa"}},
            {"SMR", new Country(){Code3="SMR", Code2="SM", Name="San Marino"}},
            {"STP", new Country(){Code3="STP", Code2="ST", Name="Sao Tome and Principe"}},
            {"SAU", new Country(){Code3="SAU", Code2="SA", Name="Saudi Arabia"}},
            {"KSA", new Country(){Code3="KSA", Code2="SA", Name="Saudi Arabia"}},
            {"SEN", new Country(){Code3="SEN", Code2="SN", Name="Senegal"}},
            {"SRB", new Country(){Code3="SRB", Code2="RS", Name="Serbia"}},
            {"SYC", new Country(){Code3="SYC", Code2="SC", Name="Seychelles"}},
            {"SEY", new Country(){Code3="SEY", Code2="SC", Name="Seychelles"}},
            {"SLE", new Country(){Code3="SLE", Code2="SL", Name="Sierra Leone"}},
            {"SGP", new Country(){Code3="SGP", Code2="SG", Name="Singapore"}},
            {"SXM", new Country(){Code3="SXM", Code2="SX", Name="Sint Maarten (Dutch part)"}},
            {"SVK", new Country(){Code3="SVK", Code2="SK", Name="Slovakia"}},
            {"SVN", new Country(){Code3="SVN", Code2="SI", Name="Slovenia"}},
            {"SLO", new Country(){Code3="SLO", Code2="SI", Name="Slovenia"}},
            {"SLB", new Country(){Code3="SLB", Code2="SB", Name="Solomon Islands"}},
            {"SOL", new Country(){Code3="SOL", Code2="SB", Name="Solomon Islands"}},
            {"SOM", new Country(){Code3="SOM", Code2="SO", Name="Somalia"}},
            {"ZAF", new Country(){Code3="ZAF", Code2="ZA", Name="South Africa"}},
            {"RSA", new Country(){Code3="RSA", Code2="ZA", Name="South Africa"}},
            {"SGS", new Country(){Code3="SGS", Code2="GS", Name="South Georgia and the South Sandwich Islands"}},
            {"SSD", new Country(){Code3="SSD", Code2="SS", Name="South Sudan"}},
            {"ESP", new Country(){Code3="ESP", Code2="ES", Name="Spain"}},
            {"LKA", new Country(){Code3="LKA", Code2="LK", Name="Sri Lanka"}},
            {"SRI", new Country(){Code3="SRI", Code2="LK", Name="Sri Lanka"}},
            {"SDN", new Country(){Code3="SDN", Code2="SD", Name="Sudan"}},
            {"SUD", new Country(){Code3="SUD", Code2="SD", Name="Sudan"}},
            {"SUR", new Country(){Code3="SUR", Code2="SR", Name="Suriname"}},
            {"SJM", new Country(){Code3="SJM", Code2="SJ", Name="Svalbard and Jan Mayen"}},
            {"SWE", new Country(){Code3="SWE", Code2="SE", Name="Sweden"}},
            {"CHE", new Country(){Code3="CHE", Code2="CH", Name="Switzerland"}},
            {"SUI", new Country(){Code3="SUI", Code2="CH", Name="Switzerland"}},
            {"SYR", new Country(){Code3="SYR", Code2="SY", Name="Syrian Arab Republic"}},
            {"TWN", new Country(){Code3="TWN", Code2="TW", Name="Taiwan"}},
            {"TPE", new Country(){Code3="TPE", Code2="TW", Name="Chinese Taipei"}},
            {"TJK", new Country(){Code3="TJK", Code2="TJ", Name="Tajikistan"}},
            {"TZA", new Country(){Code3="TZA", Code2="TZ", Name="Tanzania, United Republic of"}},
            {"TAN", new Country(){Code3="TAN", Code2="TZ", Name="Tanzania, United Republic of"}},
            {"THA", new Country(){Code3="THA", Code2="TH", Name="Thailand"}},
            {"TLS", new Country(){Code3="TLS", Code2="TL", Name="Timor-Leste"}},
            {"TGO", new Country(){Code3="TGO", Code2="TG", Name="Togo"}},
            {"TOG", new Country(){Code3="TOG", Code2="TG", Name="Togo"}},
            {"TKL", new Country(){Code3="TKL", Code2="TK", Name="Tokelau"}},
            {"TON", new Country(){Code3="TON", Code2="TO", Name="Tonga"}},
            {"TGA", new Country(){Code3="TGA", Code2="TO", Name="Tonga"}},
            {"TTO", new Country(){Code3="TTO", Code2="TT", Name="Trinidad and Tobago"}},
            {"TUN", new Country(){Code3="TUN", Code2="TN", Name="Tunisia"}},
            {"TUR", new Country(){Code3="TUR", Code2="TR", Name="Turkey"}},
            {"TKM", new Country(){Code3="TKM", Code2="TM", Name="Turkmenistan"}},
            {"TCA", new Country(){Code3="TCA", Code2="TC", Name="Turks and Caicos Islands"}},
            {"TUV", new Country(){Code3="TUV", Code2="TV", Name="Tuvalu"}},
            {"UGA", new Country(){Code3="UGA", Code2="UG", Name="Uganda"}},
            {"UKR", new Country(){Code3="UKR", Code2="UA", Name="Ukraine"}},
            {"ARE", new Country(){Code3="ARE", Code2="AE", Name="United Arab Emirates"}},
            {"UAE", new Country(){Code3="UAE", Code2="AE", Name="United Arab Emirates"}},
            {"GBR", new Country(){Code3="GBR", Code2="GB", Name="United Kingdom of Great Britain and Northern Ireland"}},
            {"UMI", new Country(){Code3="UMI", Code2="UM", Name="United States Minor Outlying Islands"}},
            {"USA", new Country(){Code3="USA", Code2="US", Name="United States of America"}},
            {"URY", new Country(){Code3="URY", Code2="UY", Name="Uruguay"}},
            {"URU", new Country(){Code3="URU", Code2="UY", Name="Uruguay"}},
            {"UZB", new Country(){Code3="UZB", Code2="UZ", Name="Uzbekistan"}},
            {"VUT", new Country(){Code3="VUT", Code2="VU", Name="Vanuatu"}},
            {"VAN", new Country(){Code3="VAN", Code2="VU", Name="Vanuatu"}},
            {"VEN", new Country(){Code3="VEN", Code2="VE", Name="Venezuela (Bolivarian Republic of)"}},
            {"VNM", new Country(){Code3="VNM", Code2="VN", Name="Viet Nam"}},
            {"VIE", new Country(){Code3="VIE", Code2="VN", Name="Viet Nam"}},
            {"VGB", new Country(){Code3="VGB", Code2="VG", Name="Virgin Islands (British)"}},
            {"IVB", new Country(){Code3="IVB", Code2="VG", Name="Virgin Islands (British)"}},
            {"VIR", new Country(){Code3="VIR", Code2="VI", Name="Virgin Islands (U.S.)"}},
            {"ISV", new Country(){Code3="ISV", Code2="VI", Name="Virgin Islands (U.S.)"}},
            {"WLF", new Country(){Code3="WLF", Code2="WF", Name="Wallis and Futuna"}},
            {"ESH", new Country(){Code3="ESH", Code2="EH", Name="Western Sahara"}},
            {"YEM", new Country(){Code3="YEM", Code2="YE", Name="Yemen"}},
            {"ZMB", new Country(){Code3="ZMB", Code2="ZM", Name="Zambia"}},
            {"ZAM", new Country(){Code3="ZAM", Code2="ZM", Name="Zambia"}},
            {"ZWE", new Country(){Code3="ZWE", Code2="ZW", Name="Zimbabwe"}},
            {"ZIM", new Country(){Code3="ZIM", Code2="ZW", Name="Zimbabwe"}},
            {"ALA", new Country(){Code3="ALA", Code2="AX", Name="Åland Islands"}}
        };

            // Derives the two-letter map only after the whole table is built, so every record,
            // aliases included, gets a chance to contribute its Code2.
            foreach (Country c in countries3.Values)
            {
                // The indexer overwrites rather than throwing on a repeated key, so for a shared
                // two-letter code the record visited last wins. Dictionary promises no enumeration
                // order, so which alias a code such as "DZ" resolves to ("DZA" or "ALG") follows
                // the order in which the values are enumerated. For "TW" the records even differ
                // in Name: "TWN" is "Taiwan" and "TPE" is "Chinese Taipei", so Get("TW") returns
                // whichever of the two was visited last.
                two2three[c.Code2] = c.Code3;
            }
        }

        /// <summary>
        /// Take any unknown country entry and make it upper case 
        /// and shorten it to three characters if possible.
        /// </summary>
        /// <param name="cntry">Unsanitized country code</param>
        /// <returns>Sanitized country code</returns>
        public static string Sanitise(string cntry)
        {
            // Null and empty input both come back as the empty string, so this method never
            // returns null. Every table entry has a non-null Code3, so the two-letter branch
            // cannot produce null either.
            if (cntry == null || cntry == "") return "";
            // Trimming happens before the length checks, so " gb " counts as the two-letter "GB".
            // A whitespace-only string trims to "" and is returned as "" through the final return,
            // not caught by the check above. ToUpper uses the current culture, so under a Turkish
            // culture a lower-case "i" becomes a dotted capital that matches no key.
            cntry = cntry.Trim().ToUpper();
            // Only two-letter input is translated. One- and three-letter input passes straight
            // through to the return without being checked against the table, so "x" returns "X"
            // and "xyz" returns "XYZ".
            if (cntry.Length == 2)
            {
                // Get resolves through the two-letter map, so "GB" yields the "GBR" record and the
                // method returns "GBR". For a code shared by aliases, such as "DE", the result is
                // whichever of "DEU" or "GER" the map holds. "XK" becomes "KOS", since that is the
                // only record carrying it.
                Country c = Get(cntry);
                // An unknown two-letter code such as "QQ" finds no record and is returned as the
                // upper-cased two letters. The result of this method can therefore still be two
                // characters long.
                if (c != null)
                    cntry = c.Code3;
            }
            else if (cntry.Length > 3) cntry = cntry.Substring(0, 3);
            // The result is upper case and at most three characters for any non-empty input, but
            // it need not be a known code. Longer input was cut to its first three characters
            // without a lookup, so "Germany" becomes "GER", which is a key in the table, while
            // "Netherlands" becomes "NET", which is not. Callers that need a known code can pass
            // the result to Validate.
            return cntry;
        }

        /// <summary>
        /// Simple method to check if a given code is considered a valid
        /// ISO 3166 (2 or 3 character) code. Case-sensitive.
        /// </summary>
        /// <param name="code">The code to test - assumed to be upper-case</param>
        /// <returns>True if valid, false if not</returns>
        public static bool Validate(string code)
        {
            // Unlike Get and Sanitise there is no null check, so a null code throws
            // NullReferenceException when Length is read. Length alone decides which map is
            // consulted. No trimming or case change happens, so " GBR" and "gbr" are both
            // rejected; running input through Sanitise first removes the spaces and case
            // differences.
            switch (code.Length)
            {
                // A two-letter code is valid when any record carries it as Code2, whichever alias
                // it ended up mapped to. "XK" is accepted because the Kosovo record uses it, and
                // "DE" is accepted regardless of which German alias won.
                case 2: return two2three.ContainsKey(code);
                // Every alias is its own key, so both "GER" and "DEU" validate, as do "NED" and
                // "NLD".
                case 3: return countries3.ContainsKey(code);
                // Empty, one-letter and longer strings are rejected without any lookup, so "GBRX"
                // is false even though its first three letters form a key.
                default: return false;
            }
        }

        /// <summary>
        /// Get the Country instance for given country. Case-sensitive.
        /// </summary>
        /// <param name="code">The country code, 2 or 3 letter, upper-case</param>
        /// <returns>The country description, or null if unavailable</returns>
        public static Country Get(string code)
        {
            // Null, empty and one-letter codes return null up front instead of reaching the
            // lookups, matching the not-found result below.
            if (code == null || code.Length < 2) return null;
            // Missing keys are reported by the dictionary indexers throwing KeyNotFoundException,
            // which the catch turns into a null result. Either the two-letter step or the
            // three-letter step can raise it, and one handler covers both.
            try
            {
                // Replaces a two-letter code with the three-letter key it maps to, so "XK" becomes
                // "KOS" before the main lookup. An unknown two-letter code throws here, and the
                // second lookup is skipped. No trimming or upper-casing happens, so "gb" is not
                // found.
                if (code.Length == 2) code = two2three[code];
                // A code of four or more characters is looked up unchanged and never matches a
                // three-letter key, so it ends as null. The returned object is the instance stored
                // in the table, not a copy. Repeated calls for the same code, or for a two-letter
                // code and the alias it maps to, return the same object.
                return countries3[code];
            }
            catch (KeyNotFoundException)
            {
                // The same null result covers an unknown two-letter code and an unknown
                // three-letter code, so callers cannot tell which step failed.
                return null;
            }
        }

        /// <summary>
        /// List all countries
        /// </summary>
        /// <returns>All countries known to this loader</returns>
        public static Country[] List()
        {
            // Builds a new array on each call, so changing the array does not change the table,
            // though its elements are the stored instances. It has one element per three-letter
            // key, so a country with an alias appears twice, for example Algeria under both "DZA"
            // and "ALG". Its order follows the dictionary's enumeration and is not sorted by name
            // or code.
            return countries3.Values.ToArray();
        }

    }

}
