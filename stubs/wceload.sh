#!/bin/sh
# Stand-in for the phone's \Windows\wceload.exe, the CAB and theme installer: it records each call
# (its arguments, the installed file last) in \Windows\wceload.log and succeeds.
printf '%s\n' "$*" >> /Windows/wceload.log
exit 0
