<?xml version="1.0" encoding="utf-8"?>
<!-- The TReX recorder's session overview: shows the recordings of the session files that "Refresh session overview" gathers into session_overview.xml. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
<xsl:template match="/">
<html>
<head><title>TReX sessions</title></head>
<body>
<h1>TReX sessions</h1>
<p><a href="index.html">Recorder</a></p>
<table border="1">
<tr><th>Session</th><th>Start date</th><th>Start time</th><th>Stop time</th><th>Recording time</th><th>Archive</th><th>Fields</th></tr>
<xsl:for-each select="//session/recordinglist/recording">
<tr>
<td><xsl:value-of select="../../@sessionfile"/></td>
<td><xsl:value-of select="startdate"/></td>
<td><xsl:value-of select="starttime"/></td>
<td><xsl:value-of select="stoptime"/></td>
<td><xsl:value-of select="recordingtime"/></td>
<td><xsl:value-of select="archivefile"/></td>
<td><xsl:for-each select="userfieldlist/userfield"><xsl:value-of select="@name"/>: <xsl:value-of select="@value"/><br/></xsl:for-each></td>
</tr>
</xsl:for-each>
</table>
</body>
</html>
</xsl:template>
</xsl:stylesheet>
