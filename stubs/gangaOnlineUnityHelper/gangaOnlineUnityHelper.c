/* Stand-in for the YJ channel's native SDK helper (gangaOnlineUnityHelper, a device library): each
   function logs its call to standard output and does nothing else. */
#include <stdio.h>

static void log_call(const char *name, const char *a, const char *b, const char *c)
{
    printf("gangaOnlineUnityHelper %s(%s, %s, %s)\n", name, a ? a : "", b ? b : "", c ? c : "");
    fflush(stdout);
}

void login(void *context, const char *customParams) { log_call("login", customParams, 0, 0); }
void logout(void *context, const char *customParams) { log_call("logout", customParams, 0, 0); }
void exit(void *context, const char *gameObject, const char *listener) { log_call("exit", gameObject, listener, 0); }
void setLoginListener(void *context, const char *gameObject, const char *listener) { log_call("setLoginListener", gameObject, listener, 0); }
void setRoleData(void *context, const char *roleId, const char *roleName, const char *roleLevel, const char *zoneId, const char *zoneName)
{
    printf("gangaOnlineUnityHelper setRoleData(%s, %s, %s, %s, %s)\n", roleId, roleName, roleLevel, zoneId, zoneName);
    fflush(stdout);
}
void setData(void *context, const char *key, const char *value) { log_call("setData", key, value, 0); }
void extend(void *context, const char *data, const char *gameObject, const char *listener) { log_call("extend", data, gameObject, listener); }

void pay(void *context, const char *gameObject, int unitPrice, const char *unitName, int count, const char *callBackInfo, const char *callBackUrl, const char *payResultListener)
{
    printf("gangaOnlineUnityHelper pay(%s, %d, %s, %d, %s, %s, %s)\n", gameObject, unitPrice, unitName, count, callBackInfo, callBackUrl, payResultListener);
    fflush(stdout);
}

void charge(void *context, const char *gameObject, const char *itemName, int unitPrice, int count, const char *callBackInfo, const char *callBackUrl, const char *payResultListener)
{
    printf("gangaOnlineUnityHelper charge(%s, %s, %d, %d, %s, %s, %s)\n", gameObject, itemName, unitPrice, count, callBackInfo, callBackUrl, payResultListener);
    fflush(stdout);
}
