<?xml version="1.0" encoding="ISO-8859-1"?>
<!-- Feuille de style de result_def.xml (ETAPESTT.TraitUM.CreaFicRecapXml, bouton « Validation ») :
     <RECAPITULATIF> contient d'abord le DataSet UM_RECAP (lignes TABLE : UM, LIBTYP, NBLITS,
     DATEDEBUT, DATEFIN), puis un second DataSet dont chaque ligne donne une UM non renseignée. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
	<xsl:output method="html" encoding="ISO-8859-1" indent="yes"/>

	<xsl:template match="/">
		<html>
			<head>
				<title>AGRAF - Récapitulatif des unités médicales</title>
			</head>
			<body>
				<h2>Récapitulatif des unités médicales</h2>
				<xsl:choose>
					<xsl:when test="/RECAPITULATIF/*[1]/*">
						<table border="1" cellspacing="0" cellpadding="3">
							<tr>
								<th>UM</th>
								<th>Type d'autorisation</th>
								<th>Nombre de lits</th>
								<th>Date de début</th>
								<th>Date de fin</th>
							</tr>
							<xsl:for-each select="/RECAPITULATIF/*[1]/*">
								<tr>
									<td><xsl:value-of select="UM"/></td>
									<td><xsl:value-of select="LIBTYP"/></td>
									<td align="right"><xsl:value-of select="NBLITS"/></td>
									<td><xsl:value-of select="DATEDEBUT"/></td>
									<td><xsl:value-of select="DATEFIN"/></td>
								</tr>
							</xsl:for-each>
						</table>
					</xsl:when>
					<xsl:otherwise>
						<p>Aucune unité médicale renseignée.</p>
					</xsl:otherwise>
				</xsl:choose>

				<h3>Unités médicales non renseignées</h3>
				<xsl:choose>
					<xsl:when test="/RECAPITULATIF/*[2]/*">
						<p>Les unités médicales suivantes sont présentes dans le fichier RSS mais ne sont pas renseignées :</p>
						<table border="1" cellspacing="0" cellpadding="3">
							<tr>
								<th>UM</th>
							</tr>
							<xsl:for-each select="/RECAPITULATIF/*[2]/*">
								<tr>
									<td><xsl:value-of select="UM"/></td>
								</tr>
							</xsl:for-each>
						</table>
					</xsl:when>
					<xsl:otherwise>
						<p>Toutes les unités médicales sont renseignées.</p>
					</xsl:otherwise>
				</xsl:choose>
			</body>
		</html>
	</xsl:template>
</xsl:stylesheet>
