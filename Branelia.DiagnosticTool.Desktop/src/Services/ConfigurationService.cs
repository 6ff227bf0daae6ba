/*
 * Maps configuration export DTOs to ConfigurationObservable objects with AutoMapper, either from a
 * DTO the caller already holds or from one fetched through ApiService by article and revision
 * number. Exceptions from the API call or the mapping are rethrown unchanged.
 */
using AutoMapper;
using Branelia.DiagnosticTool.Api.Interface;
using Branelia.DiagnosticTool.Desktop.ViewModels.Configuration;
using System;
using System.Threading.Tasks;

namespace Branelia.DiagnosticTool.Desktop.Services
{
    public class ConfigurationService
    {
        private readonly ApiService apiService;
        private readonly IMapper mapper;

        public ConfigurationService(ApiService apiService, IMapper mapper)
        {
            this.apiService = apiService;
            this.mapper = mapper;
        }

        /// <summary>
        /// Maps a DTO the caller already has; with no await inside, it runs synchronously and
        /// returns an already finished task.
        /// </summary>
        public async Task<ConfigurationObservable> Map(ConfigurationJsonExportDto config)
        {
            try
            {
                return mapper.Map<ConfigurationObservable>(config);
            }
            catch (Exception ex)
            {
                throw;
            }

        }

        public async Task<ConfigurationObservable> GetConfiguration(string articleNumber, string revisionNumber)
        {
            try
            {
                ConfigurationJsonExportDto? configuration = await apiService.GetConfiguration(articleNumber, revisionNumber);
                // A null result from the API gives an empty ConfigurationObservable instead of
                // null, so callers always get an object.
                return configuration != null ? mapper.Map<ConfigurationObservable>(configuration) : new ConfigurationObservable();
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
