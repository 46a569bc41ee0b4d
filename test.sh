#!/usr/bin/env bash
# Builds everything, then runs the tests: Bravetec.Common.Core's in one process and each class of
# program tests in a fresh one (each starts the program many times; a new process starts clean).
set -euo pipefail
cd "$(dirname "$0")"
dotnet build ZenreMex.sln
classes=$(python3 - <<'PY'
import glob, re
for path in sorted(glob.glob("tests/ZenreMex.Tests/*.cs")):
    text = open(path, encoding="utf-8").read()
    parts = re.split(r"\n\s*public (?:sealed |partial )*class (\w+)", text)
    for name, body in zip(parts[1::2], parts[2::2]):
        if "[Fact]" in body or "[Theory]" in body:
            print(name)
PY
)
dotnet test ZenreMex.sln --no-build --filter "FullyQualifiedName~ZenreMex.Tests.Core."
for class in $classes; do
    dotnet test ZenreMex.sln --no-build --filter "FullyQualifiedName~.$class."
done
