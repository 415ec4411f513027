#!/bin/bash
# Baut alles und führt die Tests unter Mono (in xvfb-run) aus; letzte Zeile: "N passed, N failed"
cd "$(dirname "$0")"
# Mono richtet Encoding.Default nach dem Locale; ohne UTF-8 würden Umlaute in den CSV-Dateien zu "?"
export LC_ALL=C.UTF-8
dotnet build -nologo -v q BMDSchnittstelle.slnx || exit 1
runner="$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
cd tests/bin/Debug/net48
xvfb-run -a mono "$runner" BMDSchnittstelle.Tests.dll -noshadow -xml ergebnis.xml
status=$?
python3 -c "import xml.etree.ElementTree as E; a=E.parse('ergebnis.xml').getroot().find('assembly'); print(a.get('passed'), 'passed,', int(a.get('failed'))+int(a.get('errors')), 'failed')" || exit 1
exit $status
