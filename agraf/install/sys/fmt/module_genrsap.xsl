<?xml version="1.0" encoding="ISO-8859-1"?>
<!-- Feuille de style de result_fic.xml (ETAPESTT.AffichUM, bouton « Analyse du fichier ») :
     le fichier contient le DataSet.GetXml() des effectifs par unité médicale ; chaque élément
     sous la racine est une ligne (UM, TYPUM, LIBTYP, EFFRUM, PERCENTRUM, EFFRSS, PERCENTRSS). -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
	<xsl:output method="html" encoding="ISO-8859-1" indent="yes"/>

	<xsl:template match="/">
		<html>
			<head>
				<title>AGRAF - Analyse du fichier RSS : effectifs par unité médicale</title>
			</head>
			<body>
				<h2>Analyse du fichier RSS : effectifs par unité médicale</h2>
				<xsl:choose>
					<xsl:when test="/*/*">
						<table border="1" cellspacing="0" cellpadding="3">
							<tr>
								<th>UM</th>
								<th>Type d'autorisation</th>
								<th>Libellé du type</th>
								<th>Nombre de RUM</th>
								<th>% des RUM</th>
								<th>Nombre de RSS</th>
								<th>% des RSS</th>
							</tr>
							<xsl:for-each select="/*/*">
								<tr>
									<td><xsl:value-of select="UM"/></td>
									<td><xsl:value-of select="TYPUM"/></td>
									<td><xsl:value-of select="LIBTYP"/></td>
									<td align="right"><xsl:value-of select="EFFRUM"/></td>
									<td align="right"><xsl:call-template name="pourcent"><xsl:with-param name="valeur" select="PERCENTRUM"/></xsl:call-template></td>
									<td align="right"><xsl:value-of select="EFFRSS"/></td>
									<td align="right"><xsl:call-template name="pourcent"><xsl:with-param name="valeur" select="PERCENTRSS"/></xsl:call-template></td>
								</tr>
							</xsl:for-each>
						</table>
					</xsl:when>
					<xsl:otherwise>
						<p>Aucune unité médicale à afficher.</p>
					</xsl:otherwise>
				</xsl:choose>
			</body>
		</html>
	</xsl:template>

	<!-- pourcentage à deux décimales ; une valeur non numérique est affichée telle quelle -->
	<xsl:template name="pourcent">
		<xsl:param name="valeur"/>
		<xsl:choose>
			<xsl:when test="string(number($valeur)) != 'NaN'"><xsl:value-of select="format-number($valeur, '0.00')"/></xsl:when>
			<xsl:otherwise><xsl:value-of select="$valeur"/></xsl:otherwise>
		</xsl:choose>
	</xsl:template>
</xsl:stylesheet>
