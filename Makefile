# Construction d'AGRAF sous Mono (xbuild, gcc) et passage des tests csUnit.
#   make        construit le dossier d'installation build/agraf
#   make test   construit puis passe les tests (sous xvfb-run s'il n'y a pas d'écran)
XBUILD = xbuild /nologo /v:q /p:Configuration=Release
INST = build/agraf
RUN = build/run
export MONO_IOMAP = all
export LANG = fr_FR.ISO-8859-1

STUBS = stubs/ZipForge/ZipForge.csproj stubs/ControlIntegrite/ControlIntegrite.csproj \
	stubs/BDLib/QuateviaBDLib.csproj stubs/GestionArchivePop/GestionArchivePOP.csproj \
	stubs/Genrsa/genrsa.csproj stubs/ControlRSF/ctrlrsf.csproj stubs/CtlSejOqn/CtlSejOqn.csproj \
	stubs/Any2ansi/atihutils.csproj stubs/any2cvs/any2csv.csproj \
	stubs/csUnit/csUnit.csproj stubs/csUnit/csUnitRunner.csproj

all: install

native:
	$(MAKE) -C stubs/native OUT=$(CURDIR)/$(INST)

assemblies: native
	for p in $(STUBS) QUATEVIA.API.PP.Commun.Utils/QUATEVIAZipLib64.csproj \
		agraf/agraf.csproj QUATEVIA.API.PP.MCO.LIBTTFICPAT/QUATEVIA.API.PP.MCO.LIBTTFICPAT.csproj \
		QUATEVIA.API.PP.MCO.LIBTTFICPAT.Test/QUATEVIA.API.PP.MCO.LIBTTFICPAT.Test.csproj tests/AgrafTests.csproj; \
	do $(XBUILD) $$p || exit 1; done

# Dossier d'installation décrit par OConfig : sys (signature, bd, fmt, ref), tables, doc
install: assemblies
	mkdir -p $(INST)/sys/bd $(INST)/sys/fmt $(INST)/sys/ref $(INST)/tables $(INST)/doc
	cp agraf/install/sys/fmt/* $(INST)/sys/fmt/
	cp agraf/install/doc/agraf.pdf $(INST)/doc/
	rm -f $(INST)/sys/bd/agraf.mdb*
	python3 agraf/install/sys/bd/creebd.py agraf/install/sys/bd/agraf.sql $(INST)/sys/bd/agraf.mdb
	cp $(INST)/agraf.exe.config $(INST)/csUnitRunner.exe.config
	sh agraf/install/signe.sh $(INST)

# Les tests tournent sur une copie neuve de l'installation, dans build/run
test: install
	rm -rf $(RUN) && mkdir -p $(RUN)/F:/TRAVAIL/MCO/2007/M9/libttficpat/wks
	cp -a $(INST) $(RUN)/agraf
	cp -r QUATEVIA.API.PP.MCO.LIBTTFICPAT.Test/tests QUATEVIA.API.PP.MCO.LIBTTFICPAT.Test/fmt $(RUN)/F:/TRAVAIL/MCO/2007/M9/libttficpat/
	cp -r tests/donnees $(RUN)/donnees && cp stubs/disquette/IMAGE '$(RUN)/A:\IMAGE'
	mkdir -p $(RUN)/ePOP && cp stubs/ePOP/e-POP.exe $(RUN)/ePOP/
	cd $(RUN) && PATH=$(CURDIR)/stubs/bin:$$PATH sh $(CURDIR)/stubs/bin/avececran \
		env LD_PRELOAD=$(CURDIR)/$(RUN)/agraf/libouvreur.so mono agraf/csUnitRunner.exe $(CURDIR)/build/tests/QUATEVIA.API.PP.MCO.LIBTTFICPAT.Test.dll $(CURDIR)/build/tests/AgrafTests.dll

clean:
	rm -rf build
	$(MAKE) -C stubs/native clean

.PHONY: all native assemblies install test clean
