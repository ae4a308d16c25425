#!/usr/bin/env bash
# Printer stand-in for GARSATEC's 画面打印: this machine has no printer, so Debian's CUPS with the
# PDF printer (cups-pdf) is the default printer "PDF"; each job is written as a PDF under ~/PDF.
# Starts cupsd and adds the printer when missing (packages: cups printer-driver-cups-pdf).
running() { lpstat -r 2>/dev/null | grep -q "is running"; }
running || { cupsd; for i in $(seq 1 20); do running && break; sleep 0.5; done; }
lpstat -p PDF >/dev/null 2>&1 || lpadmin -p PDF -E -v cups-pdf:/ -P /usr/share/ppd/cups-pdf/CUPS-PDF_opt.ppd 2>/dev/null
lpstat -d 2>/dev/null | grep -q ": PDF$" || lpadmin -d PDF
