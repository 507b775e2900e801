/* Stand-in for SQLite.Interop.dll, the native part of System.Data.SQLite, served for Windows only.
   Built by the main project with gcc against the system's libsqlite3 (-lsqlite3), which gives the
   plain sqlite3_* functions; here are only the _interop ones that System.Data.SQLite calls. */
#include <string.h>
#include <sqlite3.h>

static const char *with_length(const char *text, int *len)
{
    *len = text ? (int)strlen(text) : 0;
    return text;
}

/* EF6's SQLite provider puts last_rows_affected() in every INSERT. */
static void last_rows_affected(sqlite3_context *context, int argc, sqlite3_value **argv)
{
    sqlite3_result_int(context, sqlite3_changes(sqlite3_context_db_handle(context)));
}

int sqlite3_open_interop(const char *file, const char *vfs, int flags, int extFuncs, sqlite3 **db)
{
    int rc = sqlite3_open_v2(file, db, flags, vfs);
    if (rc == SQLITE_OK && !(extFuncs & 2))
        rc = sqlite3_create_function(*db, "last_rows_affected", 0, SQLITE_UTF8, 0, last_rows_affected, 0, 0);
    return rc;
}

int sqlite3_close_interop(sqlite3 *db) { return sqlite3_close_v2(db); }
int sqlite3_finalize_interop(sqlite3_stmt *stmt) { return sqlite3_finalize(stmt); }
int sqlite3_reset_interop(sqlite3_stmt *stmt) { return sqlite3_reset(stmt); }
int sqlite3_changes_interop(sqlite3 *db) { return sqlite3_changes(db); }

int sqlite3_prepare_interop(sqlite3 *db, const char *sql, int nbytes, sqlite3_stmt **stmt,
                            const char **tail, int *tailLen)
{
    int rc = sqlite3_prepare_v2(db, sql, nbytes, stmt, tail);
    with_length(*tail, tailLen);
    return rc;
}

const char *sqlite3_errmsg_interop(sqlite3 *db, int *len)
{
    return with_length(sqlite3_errmsg(db), len);
}

const char *sqlite3_column_name_interop(sqlite3_stmt *stmt, int index, int *len)
{
    return with_length(sqlite3_column_name(stmt, index), len);
}

const char *sqlite3_column_decltype_interop(sqlite3_stmt *stmt, int index, int *len)
{
    return with_length(sqlite3_column_decltype(stmt, index), len);
}

const char *sqlite3_bind_parameter_name_interop(sqlite3_stmt *stmt, int index, int *len)
{
    return with_length(sqlite3_bind_parameter_name(stmt, index), len);
}

const char *sqlite3_column_text_interop(sqlite3_stmt *stmt, int index, int *len)
{
    const char *text = (const char *)sqlite3_column_text(stmt, index);
    *len = sqlite3_column_bytes(stmt, index);
    return text;
}
