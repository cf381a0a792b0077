<?xml version="1.0" encoding="ISO-8859-1"?>
<!-- Feuille de style de result_log.xml (ETAPESTT.EtapTrait.GestLog, rapport général) :
     <RAPPORT> contient des <LOG> (TAGNOM, NOM, des CONT de texte et des FICERR de chemins de
     fichiers, chacun avec un attribut name) ; chaque LOG est affiché comme une section. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
	<xsl:output method="html" encoding="ISO-8859-1" indent="yes"/>

	<xsl:template match="/">
		<html>
			<head>
				<title>AGRAF - Rapport général du traitement</title>
			</head>
			<body>
				<h2>Rapport général du traitement</h2>
				<xsl:if test="not(/RAPPORT/LOG)">
					<p>Aucun compte-rendu n'a été produit.</p>
				</xsl:if>
				<xsl:apply-templates select="/RAPPORT/LOG"/>
			</body>
		</html>
	</xsl:template>

	<xsl:template match="LOG">
		<hr/>
		<h3><a name="log{normalize-space(TAGNOM)}"><xsl:value-of select="NOM"/></a></h3>
		<xsl:for-each select="CONT[normalize-space(.) != '']">
			<xsl:if test="normalize-space(@name) != ''">
				<h4><xsl:value-of select="normalize-space(@name)"/></h4>
			</xsl:if>
			<pre><xsl:value-of select="."/></pre>
		</xsl:for-each>
		<xsl:if test="FICERR[normalize-space(.) != '']">
			<p>Fichiers de détail :</p>
			<ul>
				<xsl:for-each select="FICERR[normalize-space(.) != '']">
					<li>
						<xsl:if test="normalize-space(@name) != ''">
							<xsl:value-of select="concat(normalize-space(@name), ' : ')"/>
						</xsl:if>
						<a href="{translate(normalize-space(.), '\', '/')}"><xsl:value-of select="normalize-space(.)"/></a>
					</li>
				</xsl:for-each>
			</ul>
		</xsl:if>
	</xsl:template>
</xsl:stylesheet>
