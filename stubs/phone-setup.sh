#!/usr/bin/env bash
# Stand-in for the phone itself: lays the phone's folders, registry keys and font on this host and
# does the install step of the program folder (the "Default" skin registered under
# HKCU\Software\JalnoVex\Catalog\Skin). Idempotent. Run with the phone's HOME ("/My Documents").
# Usage: stubs/phone-setup.sh [program folder]   (default: build/program)
set -eu
here=$(cd "$(dirname "$0")" && pwd)
program=$(cd "${1:-$here/../build/program}" && pwd)
export HOME="${HOME:-/My Documents}"
mkdir -p /Windows/Messaging/Inbox /Windows/Messaging/Outbox "/My Documents/Themes" "/Program Files" "$HOME"
install -m 755 "$here/wceload.sh" /Windows/wceload.exe
# The phone's font, Tahoma, from Debian's fonts-wine, which keeps it where fontconfig does not look.
mkdir -p /usr/local/share/fonts/tahoma
ln -sf /usr/share/wine/fonts/tahoma.ttf /usr/share/wine/fonts/tahomabd.ttf /usr/local/share/fonts/tahoma/
csharp -e '
Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"Software\Microsoft\Color").Close();
Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Today").Close();
Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\Software\JalnoVex\Catalog\Skin", "Default", "'"$program"'/Default");
'
