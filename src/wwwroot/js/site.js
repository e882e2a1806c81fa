// Browser functions the program and the stub library call.
window.getBrowserDimension = () => [window.innerHeight, window.innerWidth];
window.getSessionValue = key => sessionStorage.getItem(key);
window.setSessionValue = (key, value) => sessionStorage.setItem(key, value);
