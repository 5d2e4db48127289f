/*
 * Stand-in for the native library LocalMatcher.dll (the vendor's licence and template matcher):
 * the functions that the P/Invoke declarations of NCheck.Core's LicenseUtil, NCheck.Infastructure's
 * TemplateMatcher and LicenseManager's ActivationProgressControl call. It is built from this source
 * on the building machine.
 *
 * Licensing always refuses: no licence is ever obtained or found activated, whatever the input.
 * The matcher holds the templates added to it, but without a licence it matches nothing: the
 * identify and compare calls answer -2, the code the callers read as "no licence", and a
 * matching score is 0.
 */
#include <pthread.h>
#include <stdlib.h>
#include <string.h>

#define EXPORT __attribute__((visibility("default")))

#define NO_LICENSE (-2)

typedef struct Template
{
    int userId;
    unsigned int length;
    unsigned char *data;
    struct Template *next;
} Template;

typedef struct Matcher
{
    int linkingType;
    Template *templates;
} Matcher;

static Matcher matcher;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

/* Licences */

EXPORT int ObtainClientLicenses(int supportIris)
{
    (void)supportIris;
    return NO_LICENSE;
}

EXPORT int ObtainServerLicenses(int supportIris)
{
    (void)supportIris;
    return NO_LICENSE;
}

EXPORT void ReleaseClient(void)
{
}

EXPORT void ReleaseServer(void)
{
}

/* Non-zero: not activated. */
EXPORT int IsClientActivated(int supportIris)
{
    (void)supportIris;
    return NO_LICENSE;
}

EXPORT int IsServerActivated(int supportIris)
{
    (void)supportIris;
    return NO_LICENSE;
}

/* Template store */

static void FreeTemplates(void)
{
    Template *item = matcher.templates;
    while (item != NULL)
    {
        Template *next = item->next;
        free(item->data);
        free(item);
        item = next;
    }
    matcher.templates = NULL;
}

EXPORT void *Initialize(int linkingType)
{
    pthread_mutex_lock(&lock);
    matcher.linkingType = linkingType;
    pthread_mutex_unlock(&lock);
    return &matcher;
}

EXPORT void Release(void)
{
    pthread_mutex_lock(&lock);
    FreeTemplates();
    pthread_mutex_unlock(&lock);
}

/* Keeps a copy of the template under the user id: 0 when added, -1 when it cannot be. */
EXPORT int AddTemplate(int userId, unsigned int templateLength, const unsigned char *template)
{
    Template *item;
    if (template == NULL && templateLength > 0)
    {
        return -1;
    }
    item = malloc(sizeof(Template));
    if (item == NULL)
    {
        return -1;
    }
    item->data = malloc(templateLength > 0 ? templateLength : 1);
    if (item->data == NULL)
    {
        free(item);
        return -1;
    }
    if (templateLength > 0)
    {
        memcpy(item->data, template, templateLength);
    }
    item->userId = userId;
    item->length = templateLength;
    pthread_mutex_lock(&lock);
    item->next = matcher.templates;
    matcher.templates = item;
    pthread_mutex_unlock(&lock);
    return 0;
}

/* Drops every template of the user id: 0 when one was held, -1 when none was. */
EXPORT int RemoveTemplate(int userId)
{
    int removed = 0;
    Template **link;
    pthread_mutex_lock(&lock);
    link = &matcher.templates;
    while (*link != NULL)
    {
        Template *item = *link;
        if (item->userId == userId)
        {
            *link = item->next;
            free(item->data);
            free(item);
            removed = 1;
        }
        else
        {
            link = &item->next;
        }
    }
    pthread_mutex_unlock(&lock);
    return removed ? 0 : -1;
}

EXPORT void RemoveAllTemplates(void)
{
    pthread_mutex_lock(&lock);
    FreeTemplates();
    pthread_mutex_unlock(&lock);
}

/* Matching needs a licence, which is never had: nothing is matched and userIds is left as is. */

EXPORT int IdentifySingle(unsigned int templateLength, const unsigned char *template, int far, int *userIds, int maxCount)
{
    (void)templateLength; (void)template; (void)far; (void)userIds; (void)maxCount;
    return NO_LICENSE;
}

EXPORT int GetMatchingTemplateIdsWithScore(unsigned int templateLength, const unsigned char *template, int far, int *userIds, int maxCount)
{
    (void)templateLength; (void)template; (void)far; (void)userIds; (void)maxCount;
    return NO_LICENSE;
}

EXPORT int AreMarchingTemplates(unsigned int templateLength, const unsigned char *template, int userId, int far)
{
    (void)templateLength; (void)template; (void)userId; (void)far;
    return NO_LICENSE;
}

EXPORT int GetMatchingScore(unsigned int firstLength, const unsigned char *first, unsigned int secondLength, const unsigned char *second)
{
    (void)firstLength; (void)first; (void)secondLength; (void)second;
    return 0;
}
