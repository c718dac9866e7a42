#!/usr/bin/env bash
# Starts the stand-ins the plug-in's clients talk to on this machine, and is safe to run twice:
#  - the product services (stubs/ApiServer) on https://127.0.0.1:443, reached under the host names
#    the code names through /etc/hosts and a local certificate the system trusts;
#  - S3 (moto_server) on http://127.0.0.1:4566 with the data package built from data/package,
#    reached by the AWS SDK through AWS_ENDPOINT_URL_S3 (export it as this script prints).
# It stops nothing: a service that already answers is left running.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
state=/var/lib/meldator-services
mkdir -p "$state"
hosts="news-portal.example selector-service.example configuration-api.example configuration-api-staging.example configuration-api-test.example analytics.example analytics-staging.example"

# Host names of the services -> this machine.
for host in $hosts; do
    grep -qE "^127\.0\.0\.1[[:space:]]+$host\$" /etc/hosts || echo "127.0.0.1 $host" >> /etc/hosts
done

# One certificate for all of them, trusted by the system.
if [ ! -f "$state/services.crt" ]; then
    san=$(for host in $hosts; do printf 'DNS:%s,' "$host"; done)
    openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=Meldator services stand-in" \
        -addext "subjectAltName=${san%,}" -addext "basicConstraints=critical,CA:TRUE" \
        -keyout "$state/services.key" -out "$state/services.crt" 2>/dev/null
fi
if ! cmp -s "$state/services.crt" /usr/local/share/ca-certificates/meldator-services.crt; then
    cp "$state/services.crt" /usr/local/share/ca-certificates/meldator-services.crt
    update-ca-certificates >/dev/null
fi

# The product services.
if ! curl -sf -o /dev/null https://news-portal.example/storage/bim/bim-plugin-news.json; then
    dotnet build "$root/stubs/ApiServer/ApiServer.csproj" -c Release -o "$state/api" -nologo -v q >/dev/null
    Kestrel__Certificates__Default__Path="$state/services.crt" Kestrel__Certificates__Default__KeyPath="$state/services.key" \
        nohup dotnet "$state/api/ApiServer.dll" --urls https://127.0.0.1:443 > "$state/api.log" 2>&1 &
    for _ in $(seq 60); do curl -sf -o /dev/null https://news-portal.example/storage/bim/bim-plugin-news.json && break; sleep 1; done
fi

# S3 with the data package in each environment's bucket, versioned.
export AWS_ENDPOINT_URL_S3=http://127.0.0.1:4566
if ! curl -sf -o /dev/null "$AWS_ENDPOINT_URL_S3"; then
    PYTHONPATH="$root/stubs/python" nohup moto_server -H 127.0.0.1 -p 4566 > "$state/s3.log" 2>&1 &
    for _ in $(seq 60); do curl -sf -o /dev/null "$AWS_ENDPOINT_URL_S3" && break; sleep 1; done
fi
python3 - "$root/data/package" <<'PY'
import io, os, sys, zipfile, boto3
package = sys.argv[1]
buffer = io.BytesIO()
with zipfile.ZipFile(buffer, "w", zipfile.ZIP_DEFLATED) as archive:
    for folder, _, files in os.walk(package):
        for name in files:
            path = os.path.join(folder, name)
            archive.write(path, os.path.relpath(path, package))
s3 = boto3.client("s3", endpoint_url=os.environ["AWS_ENDPOINT_URL_S3"], region_name="eu-central-1",
                  aws_access_key_id="stand-in", aws_secret_access_key="stand-in")
for bucket in ("lds-prod-bim", "lds-stage-bim", "lds-test-bim"):
    if bucket not in [b["Name"] for b in s3.list_buckets()["Buckets"]]:
        s3.create_bucket(Bucket=bucket, CreateBucketConfiguration={"LocationConstraint": "eu-central-1"})
    s3.put_bucket_versioning(Bucket=bucket, VersioningConfiguration={"Status": "Enabled"})
    s3.put_object(Bucket=bucket, Key="Meldator_BIM_plugin_data_V2.zip", Body=buffer.getvalue())
PY
echo "export AWS_ENDPOINT_URL_S3=$AWS_ENDPOINT_URL_S3"
