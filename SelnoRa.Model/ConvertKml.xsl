<?xml version="1.0" encoding="utf-8"?>
<!-- KML export (ConvertKml): turns the document written by XmlDocTrackData into KML.
     One folder holds the course marks; each leg gets a folder named after it, with a line per track
     and a point for the start, each tack, leg end and finish. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns="http://www.opengis.net/kml/2.2">
  <xsl:output method="xml" encoding="utf-8" indent="yes"/>

  <xsl:template match="/TrackData">
    <kml>
      <Document>
        <name><xsl:value-of select="@name"/></name>
        <xsl:for-each select="Styles/Style">
          <Style id="{@name}">
            <IconStyle><color><xsl:value-of select="color"/></color><Icon><href><xsl:value-of select="icon"/></href></Icon></IconStyle>
            <LineStyle><color><xsl:value-of select="color"/></color><width>2</width></LineStyle>
          </Style>
        </xsl:for-each>
        <xsl:if test="Course">
          <Folder>
            <name>Course</name>
            <xsl:for-each select="Course//*[@Lat]">
              <Placemark>
                <name><xsl:value-of select="@Name"/></name>
                <Point><coordinates><xsl:value-of select="concat(@Lon, ',', @Lat, ',0')"/></coordinates></Point>
              </Placemark>
            </xsl:for-each>
          </Folder>
        </xsl:if>
        <xsl:for-each select="Tracks/Leg">
          <Folder>
            <name><xsl:value-of select="@id"/></name>
            <xsl:for-each select="Track[Record]">
              <Placemark>
                <name><xsl:value-of select="@trackeeName"/></name>
                <description><xsl:value-of select="@trackeeDetails"/></description>
                <styleUrl>#<xsl:value-of select="@name"/></styleUrl>
                <LineString>
                  <tessellate>1</tessellate>
                  <coordinates><xsl:for-each select="Record"><xsl:value-of select="concat(LONGITUDE, ',', LATITUDE, ',0 ')"/></xsl:for-each></coordinates>
                </LineString>
              </Placemark>
              <xsl:for-each select="Record[TACK or LEG or starts-with(LABEL, 'Finish')]">
                <Placemark>
                  <name><xsl:value-of select="LABEL"/></name>
                  <description>
                    <xsl:value-of select="concat(TITLE, ': ', DATE, ' ', TIME, ', ', KNOTS)"/>
                    <xsl:if test="DIST_LEG"><xsl:value-of select="concat(', leg ', DIST_LEG, ' ', TIME_LEG, ' ', KNOTS_LEG)"/></xsl:if>
                  </description>
                  <styleUrl>#<xsl:value-of select="../@name"/></styleUrl>
                  <Point><coordinates><xsl:value-of select="concat(LONGITUDE, ',', LATITUDE, ',0')"/></coordinates></Point>
                </Placemark>
              </xsl:for-each>
            </xsl:for-each>
          </Folder>
        </xsl:for-each>
      </Document>
    </kml>
  </xsl:template>
</xsl:stylesheet>
