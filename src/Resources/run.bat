wceload.exe /noui /nodelete \BTObex.CE420.ARMV4.7.0.27.5.CAB
wceload.exe /noui /nodelete \BTStack.CE420.ARMV4.7.0.27.5.CAB
