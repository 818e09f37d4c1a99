#!/usr/bin/env bash
# Starts the program: the server stand-in in the background, then the host (the phone) on this terminal.
# Usage: ./start.sh [DATA_DIR]   (DATA_DIR keeps the phone's saved preferences; default ./phone-data)
set -e
cd "$(dirname "$0")"
dotnet build Booking_Delivery_App.sln -v q -nologo
dotnet stubs/Server/bin/Debug/net10.0/Server.dll --urls http://127.0.0.1:5080 > server.log 2>&1 &
server=$!
trap 'kill $server' EXIT
sleep 2
dotnet host/bin/Debug/net10.0/Host.dll --server http://127.0.0.1:5080/ --data "${1:-phone-data}"
