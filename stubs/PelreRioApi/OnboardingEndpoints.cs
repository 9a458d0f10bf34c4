namespace PelreRioApi
{
    /// <summary>
    /// /onboarding/v1: onboarding data, SMS phone codes, identity document uploads and their
    /// validation (the identity-validation stand-in), registration, prices and commercial advisors.
    /// </summary>
    public static class OnboardingEndpoints
    {
        private const string Base = "/onboarding/v1";
        private static readonly string[] Kinds = { "documentfront", "documentrear", "lifeproof" };

        public static void Map(WebApplication app, Store store)
        {
            app.MapGet(Base + "/user-onboarding-data", (string userId) => store.Run(() =>
            {
                var user = store.UserById(userId);
                return Json.Onboarding(user, store.CurrentCard(user));
            }));

            app.MapPost(Base + "/phone-verification", (PhoneVerificationRequest body) => store.Run(() =>
            {
                var user = store.UserById(body.UserId);
                var phone = Store.Digits(body.PhoneNumber);
                if (phone.Length < 8 || phone.Length > 15)
                    throw ApiError.BadRequest("El número de teléfono no es válido");
                var code = Store.RandomDigits(6);
                store.PhoneCodes[user.Id] = new PhoneCode(phone, code, DateTime.Now.AddMinutes(10));
                Store.Outbox(string.IsNullOrEmpty(body.Channel) ? "sms" : body.Channel, "+" + phone, "phone-verification-code", code);
                return true;
            }));

            app.MapPost(Base + "/verify-phone", (PhoneVerificationRequest body) => store.Run(() =>
            {
                var user = store.UserById(body.UserId);
                if (!store.PhoneCodes.TryGetValue(user.Id, out var sent) || sent.Expires < DateTime.Now)
                    return false;
                var phone = Store.Digits(body.PhoneNumber);
                if (sent.Code != body.VerificationNumber?.Trim() || (phone.Length > 0 && phone != sent.Phone))
                    return false;
                store.PhoneCodes.Remove(user.Id);
                user.PhoneVerified = true;
                user.PhoneNumber = "+" + sent.Phone;
                return true;
            }));

            // One multipart part named documentfront, documentrear or lifeproof; the answer is an
            // opaque path the app sends back for validation. Null data = upload failed.
            app.MapPost(Base + "/upload-file", async (HttpRequest request, string userId) =>
            {
                if (!request.HasFormContentType)
                    throw ApiError.BadRequest("Se esperaba un archivo (multipart/form-data)");
                var form = await request.ReadFormAsync();
                var file = form.Files.FirstOrDefault(f => Kinds.Contains(f.Name.ToLowerInvariant())) ?? form.Files.FirstOrDefault();
                byte[] content = null;
                if (file != null && file.Length > 0)
                {
                    using var buffer = new MemoryStream();
                    await file.CopyToAsync(buffer);
                    content = buffer.ToArray();
                }
                return store.Run(() =>
                {
                    var user = store.UserById(userId);
                    if (content == null)
                        return null;
                    var kind = file.Name.ToLowerInvariant();
                    var path = $"uploads/{user.Id}/{kind}/{store.NextId("upload", 1)}{Path.GetExtension(file.FileName)}";
                    store.Uploads.Add(new Upload(path, user.Id, kind, file.FileName, content));
                    return path;
                });
            });

            // Results in the order the app reads them: front, rear, selfie. An item passes when its
            // path is a non-empty image this user uploaded as that kind.
            app.MapPost(Base + "/api/MetaMap/validate-new", (MetaMapRequest body) => store.Run(() =>
            {
                var user = store.UserById(body.Metadata?.UserId);
                var paths = new[] { body.FrontId, body.RearId, body.LifeProof };
                var messages = new[]
                {
                    "La foto del frente del documento no es válida",
                    "La foto del dorso del documento no es válida",
                    "La selfie no es válida",
                };
                var passed = new bool[3];
                for (var i = 0; i < 3; i++)
                {
                    var upload = store.Uploads.FirstOrDefault(u => u.Path == paths[i]);
                    // Only the uploader, the kind the file was uploaded as and the file's leading
                    // image bytes are checked, and no document or face in the picture is examined,
                    // whereas a real identity-validation service inspects the images themselves.
                    passed[i] = upload != null && upload.UserId == user.Id && upload.Kind == Kinds[i] && IsImage(upload.Content);
                }
                var check = new IdentityCheck(store.NextId("metamap", 800001).ToString(), user.Id, passed);
                store.IdentityChecks.Add(check);
                return new
                {
                    check.MetamapId,
                    Results = passed.Select((ok, i) => new
                    {
                        Result = ok,
                        Error = ok ? null : new { Code = "invalid.document", Message = messages[i] },
                    }).ToList(),
                };
            }));

            app.MapPost(Base + "/onboarding", (string email, OnboardingRequest body) => store.Run(() =>
            {
                var user = store.UserByEmail(email);
                var check = store.IdentityChecks.FirstOrDefault(c => c.MetamapId == body.MetamapId && c.UserId == user.Id);
                if (check == null || !check.Passed.All(p => p))
                    throw ApiError.BadRequest("La validación de identidad no fue aprobada");
                if (!user.PhoneVerified)
                    throw ApiError.BadRequest("El teléfono no fue verificado");
                var nationalId = new string((body.NationalIdentifier ?? string.Empty).Where(char.IsLetterOrDigit).ToArray()).ToUpperInvariant();
                if (nationalId.Length < 6)
                    throw ApiError.BadRequest("El número de documento no es válido");
                if (store.Users.Any(u => u.Id != user.Id && u.NationalIdentifier == nationalId))
                    throw ApiError.BadRequest("Ya existe un usuario con ese documento");
                user.Name = string.IsNullOrWhiteSpace(body.Name) ? user.Name : body.Name.Trim();
                user.LastName = string.IsNullOrWhiteSpace(body.LastName) ? user.LastName : body.LastName.Trim();
                user.NationalIdentifier = nationalId;
                user.DocumentType = body.DocumentType;
                user.Gender = body.Gender;
                user.Address = body.Address;
                user.City = body.City;
                user.Country = body.Country;
                user.BirthDate = body.BirthDate;
                user.MetamapId = check.MetamapId;
                user.OnboardingStatus = "MetamapApproved";
                return true;
            }));

            app.MapGet(Base + "/dashboard/business-model/{businessModelId}/prices", (long businessModelId) => store.Run(() =>
                store.Prices.TryGetValue(businessModelId, out var table)
                    ? Json.Prices(table)
                    : throw ApiError.NotFound($"No existe el modelo de negocio {businessModelId}")));

            app.MapGet(Base + "/dashboard/commercial-advisors", () => store.Run(() =>
                store.Advisors.Select(a => new { a.Id, a.Name, a.LastName, a.Code }).ToList()));

            app.MapPost(Base + "/dashboard/assign-advisor", (AssignAdvisorRequest body) => store.Run(() =>
            {
                var user = store.UserById(body.UserId);
                var advisor = store.Advisors.FirstOrDefault(a => a.Id == body.CommercialAdvisorId);
                if (advisor == null || advisor.Code != body.Code?.Trim())
                    return false;
                user.AdvisorId = advisor.Id;
                return true;
            }));
        }

        /// <summary>JPEG, PNG, GIF, BMP or WebP by their leading bytes.</summary>
        private static bool IsImage(byte[] data)
        {
            if (data == null || data.Length < 12)
                return false;
            return (data[0] == 0xFF && data[1] == 0xD8)
                || (data[0] == 0x89 && data[1] == 0x50 && data[2] == 0x4E && data[3] == 0x47)
                || (data[0] == 'G' && data[1] == 'I' && data[2] == 'F')
                || (data[0] == 'B' && data[1] == 'M')
                || (data[0] == 'R' && data[1] == 'I' && data[2] == 'F' && data[3] == 'F' && data[8] == 'W' && data[9] == 'E' && data[10] == 'B' && data[11] == 'P');
        }
    }
}
