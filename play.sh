#!/usr/bin/env bash
# Starts the game against the AI stand-in (stubs/AiServer, not the real Gemini or Groq services):
# starts the stand-in on 127.0.0.1, points the game's web requests at it through
# UNITY_WEBREQUEST_REDIRECT, runs Player/ (typed commands on standard input) and stops the stand-in.
set -euo pipefail
cd "$(dirname "$0")"
port="${AI_PORT:-5080}"
dotnet build stubs/AiServer/AiServer.csproj --nologo -v q >/dev/null
dotnet build Player/Player.csproj --nologo -v q >/dev/null
dotnet stubs/AiServer/bin/Debug/net10.0/AiServer.dll --port "$port" >/dev/null &
server=$!
trap 'kill "$server" 2>/dev/null || true' EXIT
for _ in $(seq 100); do
    (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null && break
    sleep 0.1
done
UNITY_WEBREQUEST_REDIRECT="http://127.0.0.1:$port" dotnet run --project Player --no-build
