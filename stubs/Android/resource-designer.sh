#!/bin/bash
# Stand-in of Xamarin.Android's resource step: Debian's aapt reads Resources/ (file names lower-cased,
# as aapt wants them) and its R ids are written as C# Resource.designer.cs under the files' own names.
# usage: resource-designer.sh PROJECT_DIR OUT_DIR NAMESPACE
set -euo pipefail
project=$1 out=$2 ns=$3
rm -rf "$out"
mkdir -p "$out/gen"
for file in "$project"/Resources/*/*; do
  kind=$(basename "$(dirname "$file")")
  mkdir -p "$out/res/$kind"
  cp "$file" "$out/res/$kind/$(basename "$file" | tr 'A-Z' 'a-z')"
done
aapt package -f -m -J "$out/gen" -M "$project/Properties/AndroidManifest.xml" -S "$out/res" -I /usr/share/android-framework-res/framework-res.apk
ls "$project"/Resources/*/* | sed 's|.*/||; s|\..*||' > "$out/names"
awk -v ns="$ns" '
  FNR == NR { original[tolower($0)] = $0; next }
  /public final class R / { print "namespace " ns "\n{\n    public partial class Resource\n    {"; next }
  /public static final class/ { kind = $5; name = kind == "attr" ? "Attribute" : toupper(substr(kind, 1, 1)) substr(kind, 2); print "        public partial class " name "\n        {"; next }
  /public static final int / { split($5, p, "="); n = (kind != "id" && p[1] in original) ? original[p[1]] : p[1]; print "            public const int " n " = " p[2]; next }
  /^    }/ { print "        }"; next }
  /^}/ { print "    }\n}" }
' "$out/names" "$(find "$out/gen" -name R.java)" > "$out/Resource.designer.cs"
