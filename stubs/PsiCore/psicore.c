/*
 * Stand-in for the vendor's native PKI library PsiCore (no registry serves it), written on
 * OpenSSL's libcrypto. It exports only the functions dorvaFen.Adapter.Common's
 * PsiCertificateManager calls.
 *
 * A store is a PKCS#12 file protected by the store password. Opened, only certificates kept
 * unencrypted in the file can be read; connected with the right password, every certificate
 * comes with its private key. A wrong password leaves the store unconnected.
 *
 * Every handle returned is a new reference that the caller gives back with PsiRelease.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <openssl/evp.h>
#include <openssl/pkcs12.h>
#include <openssl/x509.h>

enum kind { SESSION = 1, STORE, RESULT, LIST, ITERATOR, ATTRIBUTE, CERTIFICATE };

typedef struct obj obj;

struct obj {
    enum kind kind;
    int refs;
    /* RESULT */
    int success, code;
    char *text;
    unsigned char *value;
    int value_len;
    obj *session, *store, *list;
    /* STORE */
    char *path;
    int connected;
    /* LIST: items; ITERATOR: list and position */
    obj **items;
    int count, position;
    obj *of;
    /* ATTRIBUTE */
    char *name, *attribute_value;
    /* CERTIFICATE */
    X509 *x509;
    EVP_PKEY *key;
};

static obj *new_obj(enum kind kind)
{
    obj *o = calloc(1, sizeof(obj));
    o->kind = kind;
    o->refs = 1;
    return o;
}

static obj *ref(obj *o)
{
    if (o)
        __atomic_add_fetch(&o->refs, 1, __ATOMIC_SEQ_CST);
    return o;
}

void PsiRelease(obj *o);

static void clear_items(obj *o)
{
    for (int i = 0; i < o->count; i++)
        PsiRelease(o->items[i]);
    free(o->items);
    o->items = NULL;
    o->count = 0;
}

void PsiRelease(obj *o)
{
    if (!o || __atomic_sub_fetch(&o->refs, 1, __ATOMIC_SEQ_CST) > 0)
        return;
    clear_items(o);
    PsiRelease(o->session);
    PsiRelease(o->store);
    PsiRelease(o->list);
    PsiRelease(o->of);
    free(o->text);
    free(o->value);
    free(o->path);
    free(o->name);
    free(o->attribute_value);
    X509_free(o->x509);
    EVP_PKEY_free(o->key);
    free(o);
}

static void add_item(obj *list, obj *item)
{
    list->items = realloc(list->items, sizeof(obj *) * (list->count + 1));
    list->items[list->count++] = item;
}

static obj *result(int success, int code, const char *text)
{
    obj *r = new_obj(RESULT);
    r->success = success;
    r->code = code;
    r->text = strdup(text);
    return r;
}

static obj *failure(int code, const char *text)
{
    return result(0, code, text);
}

static obj *ok(void)
{
    return result(1, 0, "OK");
}

/* ---- session and store ---- */

obj *PsiCreateSession(void)
{
    obj *r = ok();
    r->session = new_obj(SESSION);
    return r;
}

obj *PsiGetSession(obj *r) { return r ? ref(r->session) : NULL; }
obj *PsiGetStore(obj *r) { return r ? ref(r->store) : NULL; }
obj *PsiGetCertificates(obj *r) { return r ? ref(r->list) : NULL; }

/* Reads the store file's certificates and keys; without a password only the unencrypted bags. */
static int load_store(obj *store, const char *password)
{
    FILE *file = fopen(store->path, "rb");
    if (!file)
        return 0;
    PKCS12 *p12 = d2i_PKCS12_fp(file, NULL);
    fclose(file);
    if (!p12)
        return 0;
    if (password && !PKCS12_verify_mac(p12, password, -1)) {
        PKCS12_free(p12);
        return 0;
    }

    STACK_OF(PKCS7) *safes = PKCS12_unpack_authsafes(p12);
    STACK_OF(X509) *certs = sk_X509_new_null();
    EVP_PKEY *keys[64];
    int key_count = 0;
    for (int i = 0; safes && i < sk_PKCS7_num(safes); i++) {
        PKCS7 *safe = sk_PKCS7_value(safes, i);
        STACK_OF(PKCS12_SAFEBAG) *bags = NULL;
        int nid = OBJ_obj2nid(safe->type);
        if (nid == NID_pkcs7_data)
            bags = PKCS12_unpack_p7data(safe);
        else if (nid == NID_pkcs7_encrypted && password)
            bags = PKCS12_unpack_p7encdata(safe, password, -1);
        for (int j = 0; bags && j < sk_PKCS12_SAFEBAG_num(bags); j++) {
            PKCS12_SAFEBAG *bag = sk_PKCS12_SAFEBAG_value(bags, j);
            switch (PKCS12_SAFEBAG_get_nid(bag)) {
            case NID_certBag: {
                X509 *x509 = PKCS12_SAFEBAG_get1_cert(bag);
                if (x509)
                    sk_X509_push(certs, x509);
                break;
            }
            case NID_keyBag: {
                EVP_PKEY *key = EVP_PKCS82PKEY(PKCS12_SAFEBAG_get0_p8inf(bag));
                if (key && key_count < 64)
                    keys[key_count++] = key;
                break;
            }
            case NID_pkcs8ShroudedKeyBag:
                if (password) {
                    PKCS8_PRIV_KEY_INFO *info = PKCS12_decrypt_skey(bag, password, -1);
                    EVP_PKEY *key = info ? EVP_PKCS82PKEY(info) : NULL;
                    PKCS8_PRIV_KEY_INFO_free(info);
                    if (key && key_count < 64)
                        keys[key_count++] = key;
                }
                break;
            }
        }
        sk_PKCS12_SAFEBAG_pop_free(bags, PKCS12_SAFEBAG_free);
    }
    sk_PKCS7_pop_free(safes, PKCS7_free);
    PKCS12_free(p12);

    clear_items(store);
    for (int i = 0; i < sk_X509_num(certs); i++) {
        obj *certificate = new_obj(CERTIFICATE);
        certificate->x509 = sk_X509_value(certs, i);
        for (int k = 0; k < key_count; k++) {
            EVP_PKEY *key = keys[k];
            if (X509_check_private_key(certificate->x509, key)) {
                EVP_PKEY_up_ref(key);
                certificate->key = key;
                break;
            }
        }
        add_item(store, certificate);
    }
    sk_X509_free(certs);
    for (int k = 0; k < key_count; k++)
        EVP_PKEY_free(keys[k]);
    return 1;
}

obj *PsiOpenStore(obj *session, const char *file)
{
    if (!session || !file)
        return failure(2, "no session or store file");
    obj *store = new_obj(STORE);
    store->path = strdup(file);
    if (!load_store(store, NULL)) {
        PsiRelease(store);
        return failure(3, "the store file cannot be read");
    }
    obj *r = ok();
    r->store = store;
    return r;
}

/* The default store is the file named by PSICORE_DEFAULT_STORE, else ~/.psicore/default.p12. */
obj *PsiOpenDefaultStore(obj *session)
{
    char path[4096];
    const char *configured = getenv("PSICORE_DEFAULT_STORE");
    if (configured)
        snprintf(path, sizeof(path), "%s", configured);
    else
        snprintf(path, sizeof(path), "%s/.psicore/default.p12", getenv("HOME") ? getenv("HOME") : ".");
    return PsiOpenStore(session, path);
}

obj *PsiConnect(obj *store, const char *password)
{
    if (!store || store->kind != STORE)
        return failure(2, "no store");
    if (!password || !load_store(store, password)) {
        store->connected = 0;
        load_store(store, NULL);
        return failure(4, "the store password is wrong");
    }
    store->connected = 1;
    return ok();
}

obj *PsiDisconnect(obj *store)
{
    if (!store || store->kind != STORE)
        return failure(2, "no store");
    if (store->connected) {
        store->connected = 0;
        load_store(store, NULL);
    }
    return ok();
}

int PsiIsConnected(obj *store)
{
    return store && store->kind == STORE && store->connected ? 1 : 0;
}

/* ---- lists, attributes, iterators ---- */

obj *PsiNewList(void) { return new_obj(LIST); }

int PsiAdd(obj *list, obj *item)
{
    if (!list || list->kind != LIST || !item)
        return 0;
    add_item(list, ref(item));
    return 1;
}

obj *PsiNewAttribute(const char *name, const char *value)
{
    obj *attribute = new_obj(ATTRIBUTE);
    attribute->name = strdup(name ? name : "");
    attribute->attribute_value = strdup(value ? value : "");
    return attribute;
}

obj *PsiGetIterator(obj *list)
{
    if (!list)
        return NULL;
    obj *iterator = new_obj(ITERATOR);
    iterator->of = ref(list);
    return iterator;
}

int PsiHasNext(obj *iterator)
{
    return iterator && iterator->of && iterator->position < iterator->of->count ? 1 : 0;
}

obj *PsiNext(obj *iterator)
{
    if (!PsiHasNext(iterator))
        return NULL;
    return ref(iterator->of->items[iterator->position++]);
}

/* ---- certificates ---- */

/* "AB:CD:..." upper-case hex of the SHA-1 digest. */
static void fingerprint(X509 *x509, char *out)
{
    unsigned char digest[EVP_MAX_MD_SIZE];
    unsigned int length = 0;
    X509_digest(x509, EVP_sha1(), digest, &length);
    out[0] = '\0';
    for (unsigned int i = 0; i < length; i++)
        sprintf(out + strlen(out), i ? ":%02X" : "%02X", digest[i]);
}

static int matches(X509 *x509, obj *attribute)
{
    if (strcmp(attribute->name, "SHA-1 Fingerprint") == 0) {
        char print[EVP_MAX_MD_SIZE * 3 + 1];
        fingerprint(x509, print);
        return strcasecmp(print, attribute->attribute_value) == 0;
    }
    if (strcmp(attribute->name, "Subject") == 0) {
        char common_name[1024] = "CN=";
        X509_NAME_get_text_by_NID(X509_get_subject_name(x509), NID_commonName, common_name + 3, sizeof(common_name) - 3);
        char *line = NULL;
        BIO *bio = BIO_new(BIO_s_mem());
        X509_NAME_print_ex(bio, X509_get_subject_name(x509), 0, XN_FLAG_RFC2253);
        BIO_write(bio, "", 1);
        BIO_get_mem_data(bio, &line);
        int same = strcmp(common_name, attribute->attribute_value) == 0 || strcmp(line, attribute->attribute_value) == 0;
        BIO_free(bio);
        return same;
    }
    return 0;
}

static obj *certificates_result(obj *store, obj *selectors)
{
    if (!store || store->kind != STORE)
        return failure(2, "no store");
    obj *r = ok();
    r->list = new_obj(LIST);
    for (int i = 0; i < store->count; i++) {
        int all = 1;
        for (int s = 0; selectors && s < selectors->count; s++)
            all = all && selectors->items[s]->kind == ATTRIBUTE && matches(store->items[i]->x509, selectors->items[s]);
        if (all)
            add_item(r->list, ref(store->items[i]));
    }
    return r;
}

obj *PsiListCertificates(obj *store) { return certificates_result(store, NULL); }

obj *PsiFindCertificates(obj *store, obj *selectors)
{
    if (!selectors || selectors->kind != LIST)
        return failure(5, "no selector list");
    return certificates_result(store, selectors);
}

obj *PsiExportCertificate(obj *store, obj *certificate)
{
    if (!certificate || certificate->kind != CERTIFICATE)
        return failure(6, "no certificate");
    obj *r = ok();
    r->value_len = i2d_X509(certificate->x509, &r->value);
    return r;
}

/* PKCS#12 of the certificate and its key, in the algorithms Mono can read (3DES, SHA-1 MAC). */
obj *PsiExportP12(obj *store, obj *certificate, const char *password)
{
    if (!certificate || certificate->kind != CERTIFICATE)
        return failure(6, "no certificate");
    if (!PsiIsConnected(store) || !certificate->key)
        return failure(7, "the private key is not available");
    int pbe = NID_pbe_WithSHA1And3_Key_TripleDES_CBC;
    PKCS12 *p12 = PKCS12_create(password, NULL, certificate->key, certificate->x509, NULL, pbe, pbe, PKCS12_DEFAULT_ITER, -1, 0);
    if (!p12 || !PKCS12_set_mac(p12, password, -1, NULL, 0, PKCS12_DEFAULT_ITER, EVP_sha1())) {
        PKCS12_free(p12);
        return failure(8, "the certificate cannot be exported");
    }
    obj *r = ok();
    r->value_len = i2d_PKCS12(p12, &r->value);
    PKCS12_free(p12);
    return r;
}

/* ---- results ---- */

int PsiIsCallSuccessful(obj *r) { return r && r->kind == RESULT && r->success ? 1 : 0; }
int PsiGetMessageCode(obj *r) { return r ? r->code : -1; }
int PsiGetMessageTextLength(obj *r) { return r && r->text ? (int)strlen(r->text) + 1 : 1; }

int PsiGetMessageText(obj *r, char *buffer, int size)
{
    if (!buffer || size <= 0)
        return 0;
    snprintf(buffer, size, "%s", r && r->text ? r->text : "");
    return (int)strlen(buffer);
}

int PsiGetValueLength(obj *r) { return r && r->value_len > 0 ? r->value_len : 0; }

int PsiGetValue(obj *r, unsigned char *buffer, int size)
{
    int length = PsiGetValueLength(r);
    if (length > size)
        length = size;
    if (length > 0)
        memcpy(buffer, r->value, length);
    return length;
}
