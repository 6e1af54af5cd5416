#!/usr/bin/env bash
# Prepares this machine for the service and its tests: installs Mono when it is missing and points
# the Mono registry value MunimConfiguration at stubs/Host/config. Idempotent; run from the root.
set -euo pipefail
cd "$(dirname "$0")/.."
root=$(pwd)

if ! command -v mono >/dev/null; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y mono-complete
fi

# HKEY_CURRENT_USER\Software\VB and VBA Program Settings\Munim, MunimConfiguration
csharp -e "Microsoft.Win32.Registry.SetValue(@\"HKEY_CURRENT_USER\Software\VB and VBA Program Settings\Munim\", \"MunimConfiguration\", @\"$root/stubs/Host/config\");" >/dev/null
