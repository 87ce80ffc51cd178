#!/usr/bin/env python3
# The Android build's resource step: Debian's aapt compiles Resources/ with AndroidManifest.xml and writes
# R.java; this turns it into the C# Resource class (as Xamarin.Android does, with the files' own casing).
import os, re, shutil, subprocess, sys

here = os.path.dirname(os.path.abspath(__file__))
out = os.path.abspath(sys.argv[1])
res, gen = os.path.join(out, "res"), os.path.join(out, "gen")
shutil.rmtree(res, ignore_errors=True)
names = {}
for folder in os.listdir(here):
    if os.path.isdir(os.path.join(here, folder)):
        os.makedirs(os.path.join(res, folder))
        for f in os.listdir(os.path.join(here, folder)):
            names[os.path.splitext(f)[0].lower()] = os.path.splitext(f)[0]
            shutil.copy(os.path.join(here, folder, f), os.path.join(res, folder, f.lower()))
os.makedirs(gen, exist_ok=True)
subprocess.run(["aapt", "package", "-f", "-m", "-J", gen, "-S", res, "-M", os.path.join(here, "..", "AndroidManifest.xml"),
                "-I", "/usr/share/android-framework-res/framework-res.apk"], check=True)
java = open(next(os.path.join(d, f) for d, _, fs in os.walk(gen) for f in fs if f == "R.java")).read()
lines = ["// Generated from Resources/ by aapt (see Resources/aapt_resource.py).", "namespace Magister.Droid", "{",
         "    public partial class Resource", "    {"]
for kind, body in re.findall(r"public static final class (\w+) \{(.*?)\n    \}", java, re.S):
    cls = {"attr": "Attribute"}.get(kind, kind[0].upper() + kind[1:])
    lines.append("        public partial class %s" % cls)
    lines.append("        {")
    for name, value in re.findall(r"public static final int (\w+)=(0x[0-9a-f]+);", body):
        lines.append("            public const int %s = %s;" % (names.get(name, name) if kind in ("layout", "drawable") else name, value))
    lines.append("        }")
lines += ["    }", "}", ""]
open(os.path.join(out, "Resource.Designer.cs"), "w").write("\n".join(lines))
