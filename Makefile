MCS = mcs
BIN = bin
LAUNCHER = $(BIN)/OpenupdateExtLoad.exe
WINDOW = $(BIN)/OpenUpdateExtLoadGtk.exe
TESTS = $(BIN)/OpenupdateExtLoad.Tests.dll
TEST_SOURCES = $(wildcard tests/*.cs)
CONF = $(BIN)/conf/openupdate/integrate $(BIN)/conf/openupdate/load

all: $(LAUNCHER) $(WINDOW) $(CONF)

$(LAUNCHER): src/OpenupdateExtLoad/MainClass.cs
	mkdir -p $(BIN)
	$(MCS) -out:$@ $^

$(WINDOW): src/OpenupdateExtLoad/WindowMainClass.cs src/MainWindow.cs src/Stetic/Stetic.cs
	mkdir -p $(BIN)
	$(MCS) -pkg:gtk-sharp-2.0 -r:Mono.Posix -out:$@ $^

$(BIN)/conf/openupdate/%: conf/openupdate/%
	mkdir -p $(dir $@)
	cp $< $@

$(TESTS): $(TEST_SOURCES) $(WINDOW)
	$(MCS) -target:library -pkg:nunit -pkg:gtk-sharp-2.0 -r:$(WINDOW) -out:$@ $(TEST_SOURCES)

check: all $(TESTS)
	xvfb-run -a nunit-console -nologo $(TESTS)

clean:
	rm -rf $(BIN) TestResult.xml

.PHONY: all check clean
