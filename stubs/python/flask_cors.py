"""Stand-in for the flask_cors package, which moto_server imports and no registry here serves.

Only the one call moto_server makes: CORS headers mean nothing to the .NET S3 client.
"""


def CORS(app, *args, **kwargs):
    """Leaves the app as it is, without cross-origin headers."""
    return app
