-- Base du programme AGRAF (fichier SQLite nommé agraf.mdb, créé par creebd.py).
-- REFTYP : types d'autorisation des unités médicales (annexe III du guide méthodologique PMSI MCO
-- 2007-2008). Exactement 18 lignes : TraitUM.RenvoiTabRef ajoute lui-même les types 09, 10, 16,
-- 17, 18 et 19 quand la table en compte 18. « 00 » sert de libellé aux types non référencés,
-- « 99 » (Autre) est le type par défaut, sans nombre de lits.
CREATE TABLE REFTYP(TYPUM TEXT(2), LIBTYP TEXT(200));
INSERT INTO REFTYP(TYPUM, LIBTYP) VALUES('00', '00 - Type non référencé');
INSERT INTO REFTYP(TYPUM, LIBTYP) VALUES('01', '01 - Réanimation adulte');
INSERT INTO REFTYP(TYPUM, LIBTYP) VALUES('02', '02 - Soins intensifs hors unité neurovasculaire');
INSERT INTO REFTYP(TYPUM, LIBTYP) VALUES('03', '03 - Surveillance continue adulte');
INSERT INTO REFTYP(TYPUM, LIBTYP) VALUES('04', '04 - Néonatologie sans soins intensifs');
INSERT INTO REFTYP(TYPUM, LIBTYP) VALUES('05', '05 - Soins intensifs néonatals');
INSERT INTO REFTYP(TYPUM, LIBTYP) VALUES('06', '06 - Réanimation néonatale');
INSERT INTO REFTYP(TYPUM, LIBTYP) VALUES('07', '07 - Soins palliatifs');
INSERT INTO REFTYP(TYPUM, LIBTYP) VALUES('08', '08 - Hospitalisation de jour');
INSERT INTO REFTYP(TYPUM, LIBTYP) VALUES('11', '11 - Hospitalisation de nuit');
INSERT INTO REFTYP(TYPUM, LIBTYP) VALUES('12', '12 - Chirurgie ambulatoire');
INSERT INTO REFTYP(TYPUM, LIBTYP) VALUES('13', '13 - Réanimation pédiatrique');
INSERT INTO REFTYP(TYPUM, LIBTYP) VALUES('14', '14 - Surveillance continue pédiatrique');
INSERT INTO REFTYP(TYPUM, LIBTYP) VALUES('15', '15 - Unité d''hospitalisation de courte durée');
INSERT INTO REFTYP(TYPUM, LIBTYP) VALUES('20', '20 - Hospitalisation de semaine');
INSERT INTO REFTYP(TYPUM, LIBTYP) VALUES('21', '21 - Séances de dialyse');
INSERT INTO REFTYP(TYPUM, LIBTYP) VALUES('22', '22 - Séances de chimiothérapie');
INSERT INTO REFTYP(TYPUM, LIBTYP) VALUES('99', 'Autre');
