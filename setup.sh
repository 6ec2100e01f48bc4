#!/usr/bin/env bash
# Installs what the build, the tests and the programs need on Debian (run as root).
set -euo pipefail
export DEBIAN_FRONTEND=noninteractive
apt-get update
apt-get install -y mono-complete xvfb fonts-liberation poppler-utils
# The PDF builder demands Arial at these four paths: Liberation Sans stands in for it.
fonts=/usr/share/fonts/truetype
for pair in :Regular bd:Bold bi:BoldItalic i:Italic; do
    ln -sf "$fonts/liberation/LiberationSans-${pair#*:}.ttf" "$fonts/arial${pair%%:*}.ttf"
done
